namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Должности сотрудников ЛРР (mgo_workers.tip)
    /// </summary>
    public enum PositionUVDTip
    {
        MOLRR = 4,
        MOLRP = 18
    }
}
