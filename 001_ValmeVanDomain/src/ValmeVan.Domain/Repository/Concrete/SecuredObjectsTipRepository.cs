namespace ValmeVan.Domain.Repository.Concrete
{
	#region Using Directives


	using ValmeVan.Domain.Entities;
	using ValmeVan.Domain.Abstract.Concrete;

	#endregion

    /// <summary>
    /// Represents a SecuredObjectsTipRepository repository.
    /// </summary>
    public class SecuredObjectsTipRepository : CrudRepository<mgo_tip_oh>, ISecuredObjectsTipRepository
    {
    }
}
