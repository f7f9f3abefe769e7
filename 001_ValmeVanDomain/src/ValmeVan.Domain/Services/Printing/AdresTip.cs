namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Типы адресов (mgo_address.tip)
    /// </summary>
    public enum AdresTip
    {
        Yurid = 1,
        Fact = 2
    }
}
