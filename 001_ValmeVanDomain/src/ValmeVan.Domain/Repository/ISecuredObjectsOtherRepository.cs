/*
 * Repository for mgo_ohrobj_other rows with status changes and a lookup by key.
 */
using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository
{
    public interface ISecuredObjectsOtherRepository : ICrudRepository<mgo_ohrobj_other>, ICanChangeStatus<mgo_ohrobj_other>
    {
        // данные объекта
        mgo_ohrobj_other GetNameByKey(Guid key);
    }
}
