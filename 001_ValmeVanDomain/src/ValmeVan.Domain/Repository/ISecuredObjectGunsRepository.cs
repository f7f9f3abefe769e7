using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface ISecuredObjectGunsRepository : ICrudRepository<mgo_ohrobj_or>, ICanChangeStatus<mgo_ohrobj_or>
    {
    }
}
