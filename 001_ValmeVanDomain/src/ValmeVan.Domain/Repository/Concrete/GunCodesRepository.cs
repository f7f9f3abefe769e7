/*
 * Repository for mgo_gun_code whose DeleteEntityByKey returns an empty string without reading the
 * entity or the callback and without touching the context.
 */
namespace ValmeVan.Domain.Repository.Concrete
{
	#region Using Directives

	using System;

	using ValmeVan.Domain.Entities;
	using ValmeVan.Domain.Abstract.Concrete;

	#endregion

    /// <summary>
    /// Represents a GunCodesRepository repository.
    /// </summary>
    public class GunCodesRepository : CrudRepository<mgo_gun_code>, IGunCodesRepository
    {
        public string DeleteEntityByKey(mgo_gun_code entity, Predicate<string> canDeleteChildItems = null)
        {
            var errorMsg = "";
            return errorMsg;
        }
    }
}
