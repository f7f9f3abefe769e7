namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Должности сотрудников ЛРР (mgo_workers.tip)
    /// </summary>
    public enum TypesWorkers
    {
        GuardsFull = 7,
        GuardsShort = 19
    }
}
