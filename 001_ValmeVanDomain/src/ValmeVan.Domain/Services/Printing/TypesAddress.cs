namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Типы адресов (mgo_address.tip)
    /// </summary>
    public enum TypesAddress
    {
        MAIN = 1,
        OSN = 3
    }
}
