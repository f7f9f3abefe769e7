using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface ILicOrRepository : ICrudRepository<mgo_lic_or>
    {
    }
}
