namespace ValmeVan.Domain.Models.General
{
    /// <summary>
    /// Признак адреса (mgo_address.pr_status)
    /// </summary>
    public enum TipPrizStatus
    {
        Active = 1
    }
}
