namespace ValmeVan.Domain.Classes
{
    /// <summary>
    /// Типы документов сотрудника (tipdoc)
    /// </summary>
    public enum TipDocument
    {
        /// <summary>
        /// Акт периодической проверки
        /// </summary>
        ActPP = 24,
        /// <summary>
        /// Акт периодической проверки (планшет)
        /// </summary>
        ActPPTablet = 35
    }
}
