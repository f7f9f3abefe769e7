namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Должности сотрудников ЛРР (mgo_workers.tip)
    /// </summary>
    public enum MgoWorkTypes
    {
        Регл = 7,
        АдминИстПолн = 19
    }
}
