using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    /// <summary>
    /// The delete takes the parent document key first, then the record key. Both are Guid, so
    /// swapped arguments still compile.
    /// </summary>
    public interface IDdDocumentsRepository : ICrudRepository<mgo_dd>
    {
        /// <summary>
        /// данные охранного предприятия
        /// </summary>
        mgo_dd GetDdByUid(Guid uid);

        /// <summary>
        /// Удалить запись
        /// </summary>
        /// <param name="parentDocId">первичный ключ заявки (DocumentId)</param>
        /// <param name="docId">первичный ключ охранного предприятия (UidDd)</param>
        string DeleteByParentDocumentIdAndDocumentId(Guid parentDocId, Guid docId);
    }
}
