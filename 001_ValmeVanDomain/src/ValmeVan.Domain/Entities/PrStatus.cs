namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Статус записи (pr_status)
    /// </summary>
    public enum PrStatus
    {
        /// <summary>
        /// Действует
        /// </summary>
        Active = 1
    }
}
