namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Задачи документов (pr_task)
    /// </summary>
    public enum DocsTaskType
    {
        FirstPlacement = 1,
        Prolong = 2,
        Replace = 4
    }
}
