/*
 * Repository for mgo_docsrok that adds nothing to the inherited CrudRepository behavior.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class DocSrokRepository : CrudRepository<mgo_docsrok>, IDocSrokRepository
    {
    }
}
