using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class MgoNotificationsRepository : CrudRepository<mgo_notifications>, IMgoNotificationsRepository
    {
        public void AddEntity(mgo_notifications entity)
        {
            entity.Date = DateTime.Now;
            AddNoSave(entity);
            Context.SaveChanges();
        }
    }
}
