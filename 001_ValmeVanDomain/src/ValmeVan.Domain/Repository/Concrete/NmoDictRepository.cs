/*
 * Exposes mgo_slvnmo records through the inherited CrudRepository operations, adding nothing.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class NmoDictRepository : CrudRepository<mgo_slvnmo>, INmoDictRepository
    {
    }
}
