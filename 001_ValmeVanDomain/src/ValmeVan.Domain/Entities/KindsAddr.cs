namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Виды адресов организации (tip)
    /// </summary>
    public enum KindsAddr
    {
        /// <summary>
        /// Юридический
        /// </summary>
        Legal = 1,
        /// <summary>
        /// Фактический
        /// </summary>
        Actual = 2,
        /// <summary>
        /// Юридический и фактический
        /// </summary>
        Both = 3
    }
}
