using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IMainDictionary : ICrudRepository<mgo_slov>
    {
    }
}
