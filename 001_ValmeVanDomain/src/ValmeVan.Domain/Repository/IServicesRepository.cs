using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IServicesRepository : ICrudRepository<mgo_services>
    {
    }
}
