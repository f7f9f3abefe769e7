namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Типы адресов (mgo_address.tip)
    /// </summary>
    public enum TipAddress
    {
        /// <summary>
        /// Адрес проживания работника
        /// </summary>
        UVDUL = 8
    }
}
