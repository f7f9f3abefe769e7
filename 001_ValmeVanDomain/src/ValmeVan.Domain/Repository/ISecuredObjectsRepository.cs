/*
 * Secured-object repository with status changes, a per-document query and a lookup by key. It can
 * also assign an employee key to an object and return the organization uid of an object.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository
{
    public interface ISecuredObjectsRepository : ICrudRepository<mgo_ohrobj>, ICanChangeStatus<mgo_ohrobj>
    {
        IQueryable<mgo_ohrobj> GetSecuredObjectsForDocument(Guid docId);
        
        // данные объекта
        mgo_ohrobj GetNameByKey(Guid key);

        void SetOhrKeyKli(Guid keySo, Guid ohrKeyKli);

        Guid GetUidUlByUidOhrobj(Guid uidOhrobj);
    }
}
