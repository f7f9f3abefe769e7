namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Типы адресов (mgo_address.tip)
    /// </summary>
    public enum AddrType
    {
        /// <summary>
        /// Юридический адрес
        /// </summary>
        atUL = 1,
        /// <summary>
        /// Юридический и фактический адрес
        /// </summary>
        atPlace = 3,
        /// <summary>
        /// Место рождения
        /// </summary>
        Born = 4,
        /// <summary>
        /// Адрес регистрации
        /// </summary>
        ProxyBellator = 5
    }
}
