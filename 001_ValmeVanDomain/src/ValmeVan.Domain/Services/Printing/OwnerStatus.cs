namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Состояние работника (pr_status)
    /// </summary>
    public enum OwnerStatus
    {
        /// <summary>
        /// Действует
        /// </summary>
        Current = 1,
        /// <summary>
        /// Уволен
        /// </summary>
        Tmp = 12
    }
}
