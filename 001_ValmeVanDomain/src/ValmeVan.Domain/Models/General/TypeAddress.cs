namespace ValmeVan.Domain.Models.General
{
    /// <summary>
    /// Тип адреса сотрудника (mgo_address.tip)
    /// </summary>
    public enum TypeAddress
    {
        /// <summary>
        /// Регистрация (место жительства)
        /// </summary>
        Registracia = 5,
        /// <summary>
        /// Место рождения
        /// </summary>
        MestoRojdenia = 8
    }
}
