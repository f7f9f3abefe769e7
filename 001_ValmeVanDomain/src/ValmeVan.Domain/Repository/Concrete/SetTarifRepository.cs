/*
 * Repository for mgo_set_tarif that relies entirely on inherited CrudRepository members.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class SetTarifRepository : CrudRepository<mgo_set_tarif>, ISetTarifRepository
    {
        
    }
}
