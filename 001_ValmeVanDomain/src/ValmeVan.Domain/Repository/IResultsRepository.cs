using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IResultsRepository : ICrudRepository<mgo_results>
    {
    }
}
