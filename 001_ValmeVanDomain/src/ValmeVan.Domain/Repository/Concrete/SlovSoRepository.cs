using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    /// <summary>
    /// Plain CrudRepository for mgo_slovso; no overrides or extra methods.
    /// </summary>
    public class SlovSoRepository : CrudRepository<mgo_slovso>, ISlovSoRepository
    {

    }
}
