namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Задачи документов (pr_task)
    /// </summary>
    public enum MgoPrTask
    {
        НоваяЛицензия = 1,
        ПродлитьЛицензию = 2,
        Переоформление = 4,
        ВыдачаДубликата = 8
    }
}
