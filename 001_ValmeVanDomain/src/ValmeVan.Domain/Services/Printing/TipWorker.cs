namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Должности сотрудников ЛРР (mgo_workers.tip)
    /// </summary>
    public enum TipWorker
    {
        Начальник = 4
    }
}
