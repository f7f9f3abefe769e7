using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface ISlovSoRepository : ICrudRepository<mgo_slovso>
    {
    }
}
