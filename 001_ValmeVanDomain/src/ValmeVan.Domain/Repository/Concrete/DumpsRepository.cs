/*
 * Exposes mgo_dumps records through the inherited CrudRepository operations, adding nothing.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class DumpsRepository : CrudRepository<mgo_dumps>, IDumpsRepository
    {

    }
}
