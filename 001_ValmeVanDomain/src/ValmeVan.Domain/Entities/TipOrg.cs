namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Типы организаций (tiporg)
    /// </summary>
    public enum TipOrg
    {
        /// <summary>
        /// Частный детектив
        /// </summary>
        Org = 2,
        /// <summary>
        /// Частная охранная организация
        /// </summary>
        OrgOh = 107
    }
}
