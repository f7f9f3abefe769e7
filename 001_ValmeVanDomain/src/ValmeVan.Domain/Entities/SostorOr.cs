namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Состояние оружия (sostor)
    /// </summary>
    public enum SostorOr
    {
        /// <summary>
        /// В КХО
        /// </summary>
        InOk = 0
    }
}
