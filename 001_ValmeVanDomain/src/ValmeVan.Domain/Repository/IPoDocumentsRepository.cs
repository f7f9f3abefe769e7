/*
 * Repository for mgo_po rows with a single lookup by Guid.
 */
using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IPoDocumentsRepository : ICrudRepository<mgo_po>
    {
        mgo_po GetPoByUid(Guid uid);
    }
}
