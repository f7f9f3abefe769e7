/*
 * Saves mgo_plata_doc records through the base repository, first giving any record without a uid a
 * new Guid.
 */
using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
	public class PlataDocsRepository : CrudRepository<mgo_plata_doc>, IPlataDocsRepository
    {
        public override void AddOrUpdateEntity(mgo_plata_doc entity)
        {
            if (entity.uid == Guid.Empty)
            {
                entity.uid = Guid.NewGuid();
            }
            // A caller-supplied uid is kept, so the base save sees that key unchanged.
            base.AddOrUpdateEntity(entity);
        }
	}
}
