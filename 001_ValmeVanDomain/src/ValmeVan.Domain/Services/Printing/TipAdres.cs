namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Типы адресов (mgo_address.tip)
    /// </summary>
    public enum TipAdres
    {
        Registration = 1,
        Correspondence = 2,
        TipUl = 3
    }
}
