/*
 * Makes sure each mgo_schedule has a key before saving: an empty Id is replaced with
 * Guid.NewGuid(), an existing Id is kept, and then the base add-or-update runs.
 */
using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class ScheduleRepository : CrudRepository<mgo_schedule>, IScheduleRepository
    {
        public override void AddOrUpdateEntity(mgo_schedule entity)
        {
            if (entity.Id == Guid.Empty)
            {
                entity.Id = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }
    }
}
