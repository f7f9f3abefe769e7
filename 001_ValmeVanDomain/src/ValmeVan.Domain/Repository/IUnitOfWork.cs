/*
 * Groups the domain repositories behind one object with a single Commit. ICrudRepository's NoSave
 * methods leave their changes to be saved by Commit. The unit of work also exposes lazy loading,
 * entity detaching, the database name and switching to another database.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Infrastructure;

namespace ValmeVan.Domain.Repository
{
    public interface IUnitOfWork
    {
        /// <summary>
        /// Отсоединить элемент у контекста со слежением за изменениями
        /// </summary>
        /// <param name="entity"></param>
        void DetachEntity(object entity);
        bool LazyLoadingEnabled { get; set; }
        string DatabaseName { get; }
        IDumpsRepository DumpsRepos { get; }
        IOrganizationsRepository OrgsRepos { get; }
        IUvdRepository UvdRepos { get; }
        IRegionsRepository RegionRepos { get; }
        IAddressesRepository AddrRepos { get; }
        IEmployeesRepository EmplRepos { get; }
        IWeaponRoomsRepository WeapRoomsRepos { get; }
        IFoundersRepository FoundersRepos { get; }
        IServicesRepository ServicesRepos { get; }
        ISecuredObjectsRepository SecuredObjectsRepos { get; }
        IWeaponsRepository WeaponsRepos { get; }
        IDocumentsRepository DocsRepos { get; }
        IDdDocumentsRepository DdRepos { get; }
        IDgDocumentsRepository DgRepos { get; }
        IDhDocumentsRepository DhRepos { get; }
        IDkDocumentsRepository DkRepos { get; }
        IWorkersRepository WorkersRepos { get; }
        IPoDocumentsRepository PoDocumentsRepos { get; }
        IDocRekvRepository DocRekvRepos { get; }
        ISecuredObjectGunsRepository SecuredObjectGunsRepos { get; }
        IPlataDocsRepository PlataDocsRepos { get; }
        IAnnotationsRepository AnnotationsRepos { get; }
        IGunNormsRepository GunNormsRepos { get; }
        /// <summary>
        /// Persists what AddNoSave, UpdateNoSave and CopyEntity staged; by CopyEntity's own
        /// contract, a copied entity receives its key only at this call.
        /// </summary>
        void Commit();
        void ChangeDatabase(string dbName);
    }
}
