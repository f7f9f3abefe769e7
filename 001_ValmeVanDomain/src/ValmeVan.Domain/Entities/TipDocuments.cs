namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Типы документов (tipdoc)
    /// </summary>
    public enum TipDocuments
    {
        /// <summary>
        /// Лицензия на частную детективную деятельность
        /// </summary>
        GosLicense = 39,
        /// <summary>
        /// Лицензия на частную охранную деятельность
        /// </summary>
        GosLicenseOh = 8,
        /// <summary>
        /// Паспорт (удостоверение личности)
        /// </summary>
        UDL = 11
    }
}
