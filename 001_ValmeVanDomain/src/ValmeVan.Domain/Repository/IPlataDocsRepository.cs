using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IPlataDocsRepository : ICrudRepository<mgo_plata_doc>
    {
    }
}
