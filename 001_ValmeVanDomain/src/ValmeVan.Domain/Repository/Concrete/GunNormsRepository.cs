/*
 * Guards mgo_np saves: AddOrUpdateEntity throws when the parent UidUl is empty, fills an empty
 * UidNp with a new Guid, and then defers to the base implementation.
 */
using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class GunNormsRepository : CrudRepository<mgo_np>, IGunNormsRepository
    {
        public override void AddOrUpdateEntity(mgo_np entity)
        {
            if (entity.UidUl == Guid.Empty)
            {
                throw new Exception("Не заполнен ключ родителя");
            }
            // An existing UidNp is kept, so updates keep the same key.
            if (entity.UidNp == Guid.Empty)
            {
                entity.UidNp = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }
    }
}
