namespace ValmeVan.Domain.Models.General
{
    /// <summary>
    /// Тип адреса сотрудника (mgo_address.tip)
    /// </summary>
    public enum AddressTip
    {
        /// <summary>
        /// Место проживания
        /// </summary>
        AdrLivePlace = 4,
        /// <summary>
        /// Регистрация
        /// </summary>
        AdrRegistration = 5
    }
}
