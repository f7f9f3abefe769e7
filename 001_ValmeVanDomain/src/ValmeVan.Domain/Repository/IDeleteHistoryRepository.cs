/*
 * Delete-history repository adding AddEntity to the generic CRUD members.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IDeleteHistoryRepository : ICrudRepository<mgo_delete_history>
    {
        void AddEntity(mgo_delete_history entity);
    }
}
