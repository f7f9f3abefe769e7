using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IClientsRepository : ICrudRepository<mgo_clients>
    {
    }
}
