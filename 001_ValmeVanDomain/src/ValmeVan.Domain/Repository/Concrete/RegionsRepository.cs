/*
 * Finds a region by an exact match on its na_cd code; unlike the document lookups, it returns null
 * when nothing matches.
 */
namespace ValmeVan.Domain.Repository.Concrete
{
	#region Using Directives

    using System.Linq;

    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Abstract.Concrete;

	#endregion

    /// <summary>
    /// Represents a RegionsRepository repository.
    /// </summary>
    public class RegionsRepository : CrudRepository<mgo_region>, IRegionsRepository
    {
        public mgo_region GetRegionByNaCdReg(string naCdReg)
        {
            return Entities.FirstOrDefault(r => r.na_cd == naCdReg);
        }
    }
}
