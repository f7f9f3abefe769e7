using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    /// <summary>
    /// Argument order is parent document key, then object key. Swapping the two Guid values
    /// compiles without error.
    /// </summary>
    public interface IDhDocumentsRepository : ICrudRepository<mgo_dh>
    {
        /// <summary>
        /// данные охраняемого объекта
        /// </summary>
        mgo_dh GetDhByUid(Guid uid);

        /// <summary>
        /// Удалить запись
        /// </summary>
        /// <param name="parentDocId">первичный ключ заявки (DocumentId)</param>
        /// <param name="keyOhrObj">первичный ключ - охраняемый объект (KeyOhrObj)</param>
        string DeleteByParentDocumentIdAndSecObjKey(Guid parentDocId, Guid keyOhrObj);
    }
}
