using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IShablonsRepository : ICrudRepository<mgo_shablons>
    {
    }
}
