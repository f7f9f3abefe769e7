using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    /// <summary>
    /// The document key goes first and the employee key second. Both are Guid, so the order is not
    /// checked by type.
    /// </summary>
    public interface IDkDocumentsRepository : ICrudRepository<mgo_dk>
    {
        /// <summary>
        /// данные о сотруднике, указанном в заявке
        /// </summary>
        mgo_dk GetDkByUid(Guid uid);
       
        /// <summary>
        /// Удалить запись
        /// </summary>
        /// <param name="parentDocId">первичный ключ заявки (DocumentId)</param>
        /// <param name="keyKli">первичный ключ сотрудника (KeyKli)</param>
        string DeleteByDocumentIdAndEmployeeKey(Guid parentDocId, Guid keyKli);
    }
}
