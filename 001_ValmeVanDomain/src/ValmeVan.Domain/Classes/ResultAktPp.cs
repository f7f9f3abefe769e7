namespace ValmeVan.Domain.Classes
{
    /// <summary>
    /// Результат периодической проверки (result)
    /// </summary>
    public enum ResultAktPp
    {
        /// <summary>
        /// Пригоден
        /// </summary>
        Suitable = 1
    }
}
