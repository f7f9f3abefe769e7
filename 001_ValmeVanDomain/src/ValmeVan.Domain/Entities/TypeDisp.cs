namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Должности руководителей (dolg)
    /// </summary>
    public enum TypeDisp
    {
        /// <summary>
        /// Руководитель
        /// </summary>
        CEODisp = 3,
        /// <summary>
        /// Управляющий
        /// </summary>
        Manager = 7
    }
}
