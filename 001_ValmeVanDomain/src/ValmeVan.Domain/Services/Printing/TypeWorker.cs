namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Должности сотрудников ЛРР (mgo_workers.tip)
    /// </summary>
    public enum TypeWorker
    {
        EmployeeAuthor = 7,
        Prapor = 20
    }
}
