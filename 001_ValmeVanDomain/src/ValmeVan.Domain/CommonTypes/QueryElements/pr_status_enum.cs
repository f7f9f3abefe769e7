namespace ValmeVan.Domain.CommonTypes.QueryElements
{
    /// <summary>
    /// Статус записи (pr_status)
    /// </summary>
    public enum pr_status_enum
    {
        /// <summary>
        /// Активен
        /// </summary>
        Активен = 1
    }
}
