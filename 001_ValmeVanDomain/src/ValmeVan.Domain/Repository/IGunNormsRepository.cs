using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IGunNormsRepository : ICrudRepository<mgo_np>
    {
    }
}
