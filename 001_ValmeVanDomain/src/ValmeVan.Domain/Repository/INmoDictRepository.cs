using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface INmoDictRepository : ICrudRepository<mgo_slvnmo>
    {
    }
}
