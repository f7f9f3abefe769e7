/*
 * Checks and keys an mgo_docset before the inherited add-or-update: an empty parent UidUvd throws,
 * and an empty UidDocset gets a fresh Guid so new rows have a key.
 */
using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class DocSetRepository : CrudRepository<mgo_docset>, IDocSetRepository
    {
        public override void AddOrUpdateEntity(mgo_docset entity)
        {
            // The parent check comes first, so a rejected entity is left without a generated key.
            if (entity.UidUvd == Guid.Empty)
            {
                throw new Exception("Не заполнен ключ родителя");
            }
            if (entity.UidDocset == Guid.Empty)
            {
                entity.UidDocset = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }
    }
}
