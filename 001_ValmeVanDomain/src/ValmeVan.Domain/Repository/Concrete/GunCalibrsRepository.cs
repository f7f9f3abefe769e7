/*
 * Exposes mgo_gun_calibr records through the inherited CrudRepository operations, adding nothing.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class GunCalibrsRepository : CrudRepository<mgo_gun_calibr>, IGunCalibrsRepository
    {
    }
}
