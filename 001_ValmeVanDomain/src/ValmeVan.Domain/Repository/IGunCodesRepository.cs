using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IGunCodesRepository : ICrudRepository<mgo_gun_code>
    {
    }
}
