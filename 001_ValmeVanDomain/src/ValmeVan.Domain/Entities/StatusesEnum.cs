namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Статусы записей (pr_status)
    /// </summary>
    public enum StatusesEnum
    {
        /// <summary>
        /// Помечена на удаление
        /// </summary>
        ToDelete = 8
    }
}
