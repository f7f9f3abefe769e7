/*
 * Groups the domain repositories around one DbContext so their changes are saved together. The
 * constructor takes the context from the dumps repository and assigns it to every other
 * repository, so entities loaded through any repository are tracked by the same context that
 * Commit saves. Settings such as lazy loading and the database switch act on that shared context
 * and so affect all repositories at once.
 */
namespace ValmeVan.Domain.Repository.Concrete
{
	#region Using Directives

	using System;
	using System.Data;
	using System.Data.Common;

	using System.Data.Entity;

	using ValmeVan.Domain.Entities;
	using ValmeVan.Domain.Abstract.Concrete;
	using ValmeVan.Domain.Repository.Abstract;

	#endregion
	/// <summary>
	/// <para>Represents a unit of work.</para>
	/// </summary>
	public class UnitOfWork : IUnitOfWork
	{
	    /// <summary>
	    /// Exposed through DumpsRepos; the context it brings becomes the shared one.
	    /// </summary>
	    private readonly IDumpsRepository _dumpsRepos;
	    /// <summary>
	    /// The single context shared by all repositories, set once in the constructor.
	    /// </summary>
	    private readonly DbContext _oneContext;

	    /// <summary>
	    /// Each repository parameter receives the shared context right after being stored; a
	    /// repository left out of this sequence would keep whatever context it was created with,
	    /// and its changes would not be written by Commit.
	    /// </summary>
	    public UnitOfWork(IDumpsRepository dumpsRepos,
            IOrganizationsRepository orgsRepos,
            IUvdRepository uvdRepos,
            IAddressesRepository addrRepos,
            IEmployeesRepository emplRepos,
            IWeaponRoomsRepository weapRoomsRepos,
            IFoundersRepository foundersRepos,
            IServicesRepository servicesRepos,
            ISecuredObjectsRepository securedObjectsRepos,
            IWeaponsRepository weaponsRepos,
            IDocumentsRepository docsRepos,
            IDdDocumentsRepository ddRepos,
            IDgDocumentsRepository dgRepos,
            IDhDocumentsRepository dhRepos,
            IDkDocumentsRepository dkRepos,
            IWorkersRepository workersRepos,
            IPoDocumentsRepository poDocumentsRepos,
            IDocRekvRepository docRekvRepos,
            ISecuredObjectGunsRepository securedObjectGunsRepos,
            IPlataDocsRepository plataDocsRepos,
            IAnnotationsRepository annotationsRepos,
            IGunNormsRepository gunNormsRepos,
            IRegionsRepository regionRepos)
	    {
            // Read before any assignment, so the dumps repository's own context becomes the shared
            // one; assigning it back two lines later leaves the value unchanged.
            _oneContext = dumpsRepos.Context;
	        _dumpsRepos = dumpsRepos;
            _dumpsRepos.Context = _oneContext;
            OrgsRepos = orgsRepos;
            OrgsRepos.Context = _oneContext;
	        UvdRepos = uvdRepos;
            UvdRepos.Context = _oneContext;
            RegionRepos = regionRepos;
            RegionRepos.Context = _oneContext;
            AddrRepos = addrRepos;
            AddrRepos.Context = _oneContext;
            EmplRepos = emplRepos;
            EmplRepos.Context = _oneContext;
            WeapRoomsRepos = weapRoomsRepos;
            WeapRoomsRepos.Context = _oneContext;
            FoundersRepos = foundersRepos;
            FoundersRepos.Context = _oneContext;
            ServicesRepos = servicesRepos;
            ServicesRepos.Context = _oneContext;
            SecuredObjectsRepos = securedObjectsRepos;
            SecuredObjectsRepos.Context = _oneContext;
            WeaponsRepos = weaponsRepos;
            WeaponsRepos.Context = _oneContext;
            DocsRepos = docsRepos;
            DocsRepos.Context = _oneContext;
            DdRepos = ddRepos;
            DdRepos.Context = _oneContext;
            DgRepos = dgRepos;
            DgRepos.Context = _oneContext;
            DhRepos = dhRepos;
            DhRepos.Context = _oneContext;
            DkRepos = dkRepos;
            DkRepos.Context = _oneContext;
            WorkersRepos = workersRepos;
            WorkersRepos.Context = _oneContext;
            PoDocumentsRepos = poDocumentsRepos;
            PoDocumentsRepos.Context = _oneContext;
            DocRekvRepos = docRekvRepos;
            DocRekvRepos.Context = _oneContext;
            SecuredObjectGunsRepos = securedObjectGunsRepos;
            SecuredObjectGunsRepos.Context = _oneContext;
            PlataDocsRepos = plataDocsRepos;
            PlataDocsRepos.Context = _oneContext;
            AnnotationsRepos = annotationsRepos;
            AnnotationsRepos.Context = _oneContext;
            GunNormsRepos = gunNormsRepos;
            GunNormsRepos.Context = _oneContext;
        }
		#region IUnitOfWork Members

        /// <summary>
        /// Setting the entry to Detached makes the shared context stop tracking the entity, so its
        /// later changes are ignored by Commit and it can be attached again.
        /// </summary>
        public void DetachEntity(object entity)
        {
            _oneContext.Entry(entity).State = EntityState.Detached;
        }

	    /// <summary>
	    /// Passes through to the shared context, so switching it changes lazy loading for every
	    /// repository.
	    /// </summary>
	    public Boolean LazyLoadingEnabled
	    {
	        get { return _oneContext.Configuration.LazyLoadingEnabled; }
            set { _oneContext.Configuration.LazyLoadingEnabled = value; }
	    }

        public String DatabaseName
        {
	        // Name of the database the connection currently points to, which reflects any
	        // ChangeDatabase call.
	        get { return _oneContext.Database.Connection.Database; }
        }

        public IDumpsRepository DumpsRepos
        {
	        get { return _dumpsRepos; }
        }

	    /// <summary>
	    /// These repository properties are set only in the constructor, each already pointed at the
	    /// shared context.
	    /// </summary>
	    public IOrganizationsRepository OrgsRepos { get; private set; }

		public IUvdRepository UvdRepos { get; private set; }

		public IRegionsRepository RegionRepos { get; private set; }

		public IAddressesRepository AddrRepos { get; private set; }

		public IEmployeesRepository EmplRepos { get; private set; }

		public IWeaponRoomsRepository WeapRoomsRepos { get; private set; }

	    public IFoundersRepository FoundersRepos { get; private set; }

        public IServicesRepository ServicesRepos { get; private set; }

        public ISecuredObjectsRepository SecuredObjectsRepos { get; private set; }

        public IWeaponsRepository WeaponsRepos { get; private set; }

        public IDocumentsRepository DocsRepos { get; private set; }

        public IDdDocumentsRepository DdRepos { get; private set; }

        public IDgDocumentsRepository DgRepos { get; private set; }

        public IDhDocumentsRepository DhRepos { get; private set; }

        public IDkDocumentsRepository DkRepos { get; private set; }

        public IWorkersRepository WorkersRepos { get; private set; }

        public IPoDocumentsRepository PoDocumentsRepos { get; private set; }
        
        public IDocRekvRepository DocRekvRepos { get; private set; }

	    public ISecuredObjectGunsRepository SecuredObjectGunsRepos { get; private set; }

	    public IPlataDocsRepository PlataDocsRepos { get; private set; }

        public IAnnotationsRepository AnnotationsRepos { get; private set; }

        public IGunNormsRepository GunNormsRepos { get; private set; }

		public void Commit()
		{
		    // One SaveChanges call writes the pending changes from every repository that uses the
		    // shared context.
		    _oneContext.SaveChanges();
		}

        public void ChangeDatabase(string dbName)
        {
            // DbConnection.ChangeDatabase needs an open connection; it is opened here when needed
            // and left open, so later queries through the context run against dbName.
            if (_oneContext.Database.Connection.State != ConnectionState.Open) 
                _oneContext.Database.Connection.Open();
            _oneContext.Database.Connection.ChangeDatabase(dbName);
        }
		#endregion
	}
}
