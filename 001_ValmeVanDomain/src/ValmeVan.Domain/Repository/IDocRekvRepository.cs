using System;

using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    /// <summary>
    /// A record is found by the pair of document Uid and kodparam, so the lookup needs both values.
    /// </summary>
    public interface IDocRekvRepository : ICrudRepository<mgo_docrekv>
    {
        /// <summary>
        /// Возвращает реквизиты по первичному ключу
        /// </summary>
        /// <param name="uid">ключ заявления (Uid) (DocumentId)</param>
        /// <param name="kodparam">идентификатор типа реквизита</param>
        mgo_docrekv GetRekvByUid(Guid uid, Int16 kodparam);
    }
}
