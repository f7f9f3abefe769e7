using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IScheduleRepository : ICrudRepository<mgo_schedule>
    {
    }
}
