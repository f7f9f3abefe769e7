using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IDumpsRepository : ICrudRepository<mgo_dumps>
    {
    }
}
