/*
 * Notifications repository adding AddEntity to the generic CRUD members.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IMgoNotificationsRepository : ICrudRepository<mgo_notifications>
    {
        void AddEntity(mgo_notifications entity);
    }
}
