/*
 * Saves mgo_results records only when they name a parent client, and gives each record a new
 * UidResult key if it lacks one.
 */
using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class ResultsRepository : CrudRepository<mgo_results>, IResultsRepository
    {
        public override void AddOrUpdateEntity(mgo_results entity)
        {
            // A record with an empty UidClient throws before anything is stored, so the base save
            // is never reached.
            if (entity.UidClient == Guid.Empty)
            {
                throw new Exception("Не заполнен ключ родителя");
            }
            if (entity.UidResult == Guid.Empty)
            {
                entity.UidResult = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }
    }
}
