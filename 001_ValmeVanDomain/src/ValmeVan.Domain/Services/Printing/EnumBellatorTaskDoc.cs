namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Задачи документов (pr_task)
    /// </summary>
    public enum EnumBellatorTaskDoc
    {
        Create = 1,
        Prolong = 2,
        Recreate = 4,
        Duplicate = 8
    }
}
