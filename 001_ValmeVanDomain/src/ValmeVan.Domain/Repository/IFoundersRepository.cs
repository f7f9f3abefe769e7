/*
 * Repository for mgo_uch founders with status changes and a lookup by key.
 */
using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository
{
    public interface IFoundersRepository : ICrudRepository<mgo_uch>, ICanChangeStatus<mgo_uch>
    {
        // данные участника
        mgo_uch GetNameByKey(Guid key);
    }
}
