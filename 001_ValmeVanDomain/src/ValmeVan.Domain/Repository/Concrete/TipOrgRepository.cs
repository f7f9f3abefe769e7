/*
 * Exposes mgo_tiporg records through the inherited CrudRepository operations, adding nothing.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class TipOrgRepository : CrudRepository<mgo_tiporg>, ITipOrgRepository
    {
    }
}
