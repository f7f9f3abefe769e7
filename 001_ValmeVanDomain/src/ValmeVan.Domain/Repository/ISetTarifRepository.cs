using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface ISetTarifRepository : ICrudRepository<mgo_set_tarif>
    {
    }
}
