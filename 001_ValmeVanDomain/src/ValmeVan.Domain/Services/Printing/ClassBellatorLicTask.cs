namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Задачи документов (pr_task)
    /// </summary>
    public enum ClassBellatorLicTask
    {
        ВыдачаЛРР = 1,
        ПереоформлениеЛРР = 4
    }
}
