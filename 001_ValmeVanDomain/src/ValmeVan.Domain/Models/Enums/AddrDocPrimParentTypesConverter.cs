namespace ValmeVan.Domain.Models.Enums
{
    using System;
    using ValmeVan.Domain.Helpers;

    /// <summary>
    /// Тип владельца адреса, документа, примечания (ParentType) по записи владельца
    /// </summary>
    public static class AddrDocPrimParentTypesConverter
    {
        /// <summary>
        /// Код AddrDocPrimParentTypes по типу записи (mgo_uvd, mgo_ul, mgo_uch, mgo_kli, mgo_kxo, mgo_ohrobj, mgo_kxo_or); иначе 0
        /// </summary>
        public static byte GetAddrDocPrimParentTypesByObj(object parent)
        {
            AddrDocPrimParentTypes type;
            if (parent != null && Enum.TryParse(EntityKeyHelper.GetEntityType(parent).Name, out type))
            {
                return (byte)type;
            }
            return 0;
        }
    }
}
