/*
 * Region repository that finds one mgo_region by its NaCdReg string.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IRegionsRepository : ICrudRepository<mgo_region>
    {
        mgo_region GetRegionByNaCdReg(string naCdReg);
    }
}
