namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Должности сотрудников ЛРР (mgo_workers.tip)
    /// </summary>
    public enum eStaffPositions
    {
        Лицо_имеющее_право_действовать_без_доверенности = 4
    }
}
