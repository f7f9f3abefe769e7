using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    /// <summary>
    /// Parent document key comes first, weapon key second. Both are Guid, so the compiler cannot
    /// catch a swap.
    /// </summary>
    public interface IDgDocumentsRepository : ICrudRepository<mgo_dg>
    {
        /// <summary>
        /// данные о вооружении, указанном в заявке
        /// </summary>
        mgo_dg GetDgByUid(Guid uid);

        /// <summary>
        /// Удалить запись
        /// </summary>
        /// <param name="parentDocId">первичный ключ заявки (DocumentId)</param>
        /// <param name="keyOr">первичный ключ - огнестрельное оружие (KeyOr)</param>
        string DeleteByDocumentIdAndWeaponKey(Guid parentDocId, Guid keyOr);
    }
}
