/*
 * Saves mgo_ohrobj_or records that must carry a parent UidOhrobj, and gives each record a new
 * UidOhror when it has none. Status changes are written back through the same checked save.
 */
using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class SecuredObjectGunsRepository : CrudRepository<mgo_ohrobj_or>, ISecuredObjectGunsRepository
    {
        public override void AddOrUpdateEntity(mgo_ohrobj_or entity)
        {
            // An empty parent key throws before the base save runs.
            if (entity.UidOhrobj == Guid.Empty)
            {
                throw new Exception("Не заполнен ключ родителя");
            }
            if (entity.UidOhror == Guid.Empty)
            {
                entity.UidOhror = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }

        /// <summary>
        /// Copies data.Status into PrStatus and stamps DateStatus with local time. It then saves
        /// through the override above, so a record missing UidOhrobj throws here as well.
        /// </summary>
        public void ChangeStatus(mgo_ohrobj_or entity, StatusData data)
        {
            entity.PrStatus = data.Status;
            entity.DateStatus = DateTime.Now;
            AddOrUpdateEntity(entity);
        }
    }
}
