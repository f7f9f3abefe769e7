namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Статус лицензии (doc_status)
    /// </summary>
    public enum GosLicDocStatus
    {
        /// <summary>
        /// Действует
        /// </summary>
        Active = 1,
        /// <summary>
        /// Дубликат
        /// </summary>
        Duplicate = 14,
        /// <summary>
        /// Истек срок действия
        /// </summary>
        Expired = 11,
        /// <summary>
        /// Аннулирована
        /// </summary>
        Revoked = 17,
        /// <summary>
        /// Переоформлена
        /// </summary>
        Reissue = 20,
        /// <summary>
        /// Прекращена
        /// </summary>
        RevokedDebt = 21
    }
}
