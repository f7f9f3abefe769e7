namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Должности сотрудников ЛРР (mgo_workers.tip)
    /// </summary>
    public enum BellatorWorkerType
    {
        /// <summary>
        /// Начальник
        /// </summary>
        wtRuk = 4
    }
}
