namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Задачи документов (pr_task)
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// Выдача
        /// </summary>
        ttIssue = 1,
        /// <summary>
        /// Продление
        /// </summary>
        ttProlong = 2,
        /// <summary>
        /// Переоформление
        /// </summary>
        ttReorg = 4
    }
}
