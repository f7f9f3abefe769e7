namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Задачи документов (pr_task)
    /// </summary>
    public enum V141Task
    {
        Предоставление = 1,
        Продление = 2,
        Переоформление = 4,
        Performance = 8
    }
}
