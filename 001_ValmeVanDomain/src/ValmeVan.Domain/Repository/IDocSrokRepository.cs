using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IDocSrokRepository : ICrudRepository<mgo_docsrok>
    {
    }
}
