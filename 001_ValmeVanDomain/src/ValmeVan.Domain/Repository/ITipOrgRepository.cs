using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface ITipOrgRepository : ICrudRepository<mgo_tiporg>
    {
    }
}
