namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Владелец документа (mgo_doc.ParentType), коды как в AddrDocPrimParentTypes
    /// </summary>
    public enum TipDokumentaParent : byte
    {
        Organization = 2,
        SecurityGuards = 4
    }
}
