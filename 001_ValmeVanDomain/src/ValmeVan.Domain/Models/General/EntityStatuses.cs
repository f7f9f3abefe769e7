namespace ValmeVan.Domain.Models.General
{
    /// <summary>
    /// Статус записи (pr_status)
    /// </summary>
    public enum EntityStatuses
    {
        Active = 1
    }
}
