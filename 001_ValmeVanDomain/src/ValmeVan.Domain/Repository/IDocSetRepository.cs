using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IDocSetRepository : ICrudRepository<mgo_docset>
    {
    }
}
