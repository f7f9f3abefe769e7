using Ninject.Modules;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Repository.Concrete;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Привязки интерфейсов к реализациям для InjectionKernelHelper.Kernel. Все объекты создаются заново при каждом запросе
    /// </summary>
    public class NInjectBindingService : NinjectModule
    {
        public override void Load()
        {
            Bind<BellatorContext>().ToMethod(c => DatabaseHelper.GetDc());
            Bind<IUnitOfWork>().To<UnitOfWork>();

            // сервисы пересчета признаков и копирования
            Bind<IRecalcFlagForKxoService>().To<RecalcFlagForKxoService>();
            Bind<IRecalcPeriodicCheckTermForClientsService>().To<RecalcPeriodicCheckTermForClientsService>();
            Bind<IRecalcWithGunFlagForClientsService>().To<RecalcWithGunFlagForClientsService>();
            Bind<IRecalcWithGunFlagForObjectsService>().To<RecalcWithGunFlagForObjectsService>();
            Bind<IRecalcWithGunFlagForOrganizationsService>().To<RecalcWithGunFlagForOrganizationsService>();
            Bind<ISecuredObjectsCopyService>().To<SecuredObjectsCopyService>();
            Bind<IClientCopyService>().To<ClientCopyService>();

            // печать документов по шаблонам
            Bind<Printing.IDocPrintService>().To<Printing.DocPrintService>();
            Bind<Printing.IEmployeesPrintService>().To<Printing.EmployeesPrintService>();
            Bind<Printing.IOrganizationPrintService>().To<Printing.OrganizationPrintService>();
            Bind<Printing.IOhrObjPrintService>().To<Printing.OhrObjPrintService>();
            Bind<Printing.IBellatorPrintService>().To<Printing.BellatorPrintService>();
            Bind<Printing.IKxoPrintService>().To<Printing.KxoPrintService>();
            Bind<Printing.IUchPrintService>().To<Printing.UchPrintService>();
            Bind<Printing.IAdresPrintService>().To<Printing.AdresPrintService>();
            Bind<Printing.IScanDocTransformService>().To<Printing.ScanDocTransformService>();

            // обмен файлами ЧОП - ЛРР
            Bind<FileExchangeServices.Uploads.Chop.IUploadChopAnywhere>().To<FileExchangeServices.Uploads.Chop.UploadChopAnywhere>();

            // репозитории
            Bind<IAddHistoryRepository>().To<AddHistoryRepository>();
            Bind<IAddressesRepository>().To<AddressesRepository>();
            Bind<IAnnotationsRepository>().To<AnnotationsRepository>();
            Bind<IClientsRepository>().To<ClientsRepository>();
            Bind<IDataGridColumnDataRepository>().To<DataGridColumnDataRepository>();
            Bind<IDdDocumentsRepository>().To<DdDocumentsRepository>();
            Bind<IDeleteHistoryRepository>().To<DeleteHistoryRepository>();
            Bind<IDgDocumentsRepository>().To<DgDocumentsRepository>();
            Bind<IDhDocumentsRepository>().To<DhDocumentsRepository>();
            Bind<IDkDocumentsRepository>().To<DkDocumentsRepository>();
            Bind<IDocRekvRepository>().To<DocRekvRepository>();
            Bind<IDocSetRepository>().To<DocSetRepository>();
            Bind<IDocSrokRepository>().To<DocSrokRepository>();
            Bind<IDocumentsRepository>().To<DocumentsRepository>();
            Bind<IDumpsRepository>().To<DumpsRepository>();
            Bind<IEmployeesRepository>().To<EmployeesRepository>();
            Bind<IFoundersRepository>().To<FoundersRepository>();
            Bind<IGunCalibrsRepository>().To<GunCalibrsRepository>();
            Bind<IGunCodesRepository>().To<GunCodesRepository>();
            Bind<IGunNormsRepository>().To<GunNormsRepository>();
            Bind<ILicOrRepository>().To<LicOrRepository>();
            Bind<IMgoNotificationsRepository>().To<MgoNotificationsRepository>();
            Bind<IMainDictionary>().To<MainDictionary>();
            Bind<INmoDictRepository>().To<NmoDictRepository>();
            Bind<IOrganizationsRepository>().To<OrganizationsRepository>();
            Bind<IPlataDocsRepository>().To<PlataDocsRepository>();
            Bind<IPoDocumentsRepository>().To<PoDocumentsRepository>();
            Bind<IRegionsRepository>().To<RegionsRepository>();
            Bind<IResultsRepository>().To<ResultsRepository>();
            Bind<IScheduleRepository>().To<ScheduleRepository>();
            Bind<ISecuredObjectGunsRepository>().To<SecuredObjectGunsRepository>();
            Bind<ISecuredObjectsOtherRepository>().To<SecuredObjectsOtherRepository>();
            Bind<ISecuredObjectsRepository>().To<SecuredObjectsRepository>();
            Bind<ISecuredObjectsTipRepository>().To<SecuredObjectsTipRepository>();
            Bind<IServicesRepository>().To<ServicesRepository>();
            Bind<ISetTarifRepository>().To<SetTarifRepository>();
            Bind<ISettingsRepository>().To<SettingsRepository>();
            Bind<IShablonsRepository>().To<ShablonsRepository>();
            Bind<ISlovSoRepository>().To<SlovSoRepository>();
            Bind<IStreetsRepository>().To<StreetsRepository>();
            Bind<ITipOrgRepository>().To<TipOrgRepository>();
            Bind<IUpdateHistoryRepository>().To<UpdateHistoryRepository>();
            Bind<IUvdRepository>().To<UvdRepository>();
            Bind<IWeaponRoomsRepository>().To<WeaponRoomsRepository>();
            Bind<IWeaponsRepository>().To<WeaponsRepository>();
            Bind<IWorkersRepository>().To<WorkersRepository>();
        }
    }
}
