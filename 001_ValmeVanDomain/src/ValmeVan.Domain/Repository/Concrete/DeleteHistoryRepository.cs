/*
 * Stamps a delete-history entity with the local current time, adds it, then commits through
 * Context.SaveChanges within the same call.
 */
using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class DeleteHistoryRepository : CrudRepository<mgo_delete_history>, IDeleteHistoryRepository
    {
        public void AddEntity(mgo_delete_history entity)
        {
            entity.Date = DateTime.Now;
            AddNoSave(entity);
            Context.SaveChanges();
        }
    }
}
