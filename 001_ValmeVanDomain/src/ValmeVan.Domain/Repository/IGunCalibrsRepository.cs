using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IGunCalibrsRepository : ICrudRepository<mgo_gun_calibr>
    {
    }
}
