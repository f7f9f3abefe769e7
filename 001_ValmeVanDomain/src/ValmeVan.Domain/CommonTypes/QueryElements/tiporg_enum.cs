namespace ValmeVan.Domain.CommonTypes.QueryElements
{
    /// <summary>
    /// Тип организации (tiporg)
    /// </summary>
    public enum tiporg_enum
    {
        /// <summary>
        /// ЧОП
        /// </summary>
        ЧОП = 107
    }
}
