namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Типы адресов (tip)
    /// </summary>
    public enum TipAdreses
    {
        /// <summary>
        /// Юридический
        /// </summary>
        Ur = 1,
        /// <summary>
        /// Фактический
        /// </summary>
        Fact = 2,
        /// <summary>
        /// Место жительства
        /// </summary>
        Property = 5
    }
}
