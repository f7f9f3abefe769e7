namespace ValmeVan.Domain.Models
{
    /// <summary>
    /// Владелец адреса (ParentType), коды как в AddrDocPrimParentTypes
    /// </summary>
    public enum AddressParent : byte
    {
        Uvd = 1,
        Ul = 2,
        Uch = 3,
        Kli = 4,
        Kxo = 5,
        Ohronnik = 6
    }
}
