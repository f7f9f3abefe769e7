/*
 * Repository for mgo_kli employees with status changes, a per-document employee query and a lookup
 * by key.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository
{
    public interface IEmployeesRepository : ICrudRepository<mgo_kli>, ICanChangeStatus<mgo_kli>
    {
        IQueryable<mgo_kli> GetClientsForDocument(Guid docId);
        
        // данные сотрудника
        mgo_kli GetNameByKey(Guid key);
    }
}
