namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Должности сотрудников ЛРР (mgo_workers.tip)
    /// </summary>
    public enum user_post
    {
        Сотрудник_Нач_драг_команды = 17
    }
}
