namespace ValmeVan.Domain.Models.General
{
    /// <summary>
    /// Признак адреса (mgo_address.pr_status)
    /// </summary>
    public enum PRType
    {
        prPrimary = 1
    }
}
