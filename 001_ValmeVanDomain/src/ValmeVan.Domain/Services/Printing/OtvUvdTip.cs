namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Должности сотрудников ЛРР (mgo_workers.tip)
    /// </summary>
    public enum OtvUvdTip
    {
        Лицо_от_объекта = 19,
        Лицо_от_филиала = 20
    }
}
