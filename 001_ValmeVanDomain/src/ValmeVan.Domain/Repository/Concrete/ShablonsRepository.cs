namespace ValmeVan.Domain.Repository.Concrete
{
	#region Using Directives


	using ValmeVan.Domain.Entities;
	using ValmeVan.Domain.Abstract.Concrete;

	#endregion

    /// <summary>
    /// Represents a ShablonsRepository repository.
    /// </summary>
    public class ShablonsRepository : CrudRepository<mgo_shablons>, IShablonsRepository
    {
    }
}
