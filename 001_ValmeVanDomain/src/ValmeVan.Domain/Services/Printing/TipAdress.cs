namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Типы адресов (mgo_address.tip)
    /// </summary>
    public enum TipAdress
    {
        Фатический = 2,
        Место_рождения = 4,
        Объект_ОО = 7
    }
}
