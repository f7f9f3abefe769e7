using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface ISecuredObjectsTipRepository : ICrudRepository<mgo_tip_oh>
    {
    }
}
