/*
 * Holds a database context and thirteen repository interfaces, all passed to the constructor, so
 * members of this partial class can reach them through one object. Nothing is queried here; the
 * constructor only stores each argument.
 */
namespace ValmeVan.Domain.Facade.Reports
{
	public partial class PassportChopFacade
	{
		/// <summary>
		/// Set once in the constructor and fixed afterwards, unlike the repository fields below.
		/// </summary>
		private readonly ValmeVan.Domain.Entities.BellatorContext _context;
		/// <summary>
		/// The repository fields are not readonly, so any member of the class may replace them
		/// after construction.
		/// </summary>
		private ValmeVan.Domain.Repository.IAddressesRepository _addrRepos;
		private ValmeVan.Domain.Repository.IDocumentsRepository _docRepos;
		private ValmeVan.Domain.Repository.IMainDictionary _dicRepos;
		private ValmeVan.Domain.Repository.IWeaponRoomsRepository _kxoRepos;
		private ValmeVan.Domain.Repository.ISecuredObjectsRepository _objRepos;
		private ValmeVan.Domain.Repository.IEmployeesRepository _kliRepos;
		private ValmeVan.Domain.Repository.IFoundersRepository _uchRepos;
		private ValmeVan.Domain.Repository.IWeaponsRepository _orRepos;
		private ValmeVan.Domain.Repository.IGunCodesRepository _guncRepos;
		private ValmeVan.Domain.Repository.ISecuredObjectsTipRepository _tipobjRepos;
		private ValmeVan.Domain.Repository.IPoDocumentsRepository _poRepos;
		private ValmeVan.Domain.Repository.IOrganizationsRepository _orgRepos;
		private ValmeVan.Domain.Repository.IUvdRepository _uvdRepos;

		/// <summary>
		/// The parameter order differs from the field order: the founders repository comes before
		/// the secured objects one, and the gun codes repository is last. Callers passing arguments
		/// by position must follow this list. No argument is checked for null; each is stored as
		/// given.
		/// </summary>
		public PassportChopFacade(ValmeVan.Domain.Entities.BellatorContext context,
			ValmeVan.Domain.Repository.IAddressesRepository addrRepos,
			ValmeVan.Domain.Repository.IDocumentsRepository docRepos,
			ValmeVan.Domain.Repository.IMainDictionary dicRepos,
			ValmeVan.Domain.Repository.IWeaponRoomsRepository kxoRepos,
			ValmeVan.Domain.Repository.IFoundersRepository uchRepos,
			ValmeVan.Domain.Repository.ISecuredObjectsRepository objRepos,
			ValmeVan.Domain.Repository.IEmployeesRepository kliRepos,
			ValmeVan.Domain.Repository.IWeaponsRepository orRepos,
			ValmeVan.Domain.Repository.ISecuredObjectsTipRepository tipobjRepos,
			ValmeVan.Domain.Repository.IPoDocumentsRepository poRepos,
			ValmeVan.Domain.Repository.IOrganizationsRepository orgRepos,
			ValmeVan.Domain.Repository.IUvdRepository uvdRepos,
			ValmeVan.Domain.Repository.IGunCodesRepository guncRepos
		)
		{
			this._context = context;
			this._addrRepos = addrRepos;
			this._docRepos = docRepos;
			this._dicRepos = dicRepos;
			this._kxoRepos = kxoRepos;
			this._uchRepos = uchRepos;
			this._objRepos = objRepos;
			this._kliRepos = kliRepos;
			this._orRepos = orRepos;
			this._guncRepos = guncRepos;
			this._tipobjRepos = tipobjRepos;
			this._poRepos = poRepos;
			this._orgRepos = orgRepos;
			this._uvdRepos = uvdRepos;
		}
	}
}
