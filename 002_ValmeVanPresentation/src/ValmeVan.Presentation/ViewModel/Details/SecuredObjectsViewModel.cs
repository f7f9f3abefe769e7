/*
 * Shows and edits the secured objects (mgo_ohrobj) either for the current organization or for one
 * parent document, and supplies the lookup lists the detail form binds to. ApplyFilter builds the
 * row query from the view mode, the all-database switch and the MainFilter flags, then replaces
 * EntityItems. Three RelayCommands run bulk operations on the selected objects through facades
 * pulled from InjectionKernelHelper, and most of them refresh the list afterwards with
 * ApplyFilter(true, false). DeleteEntity and PrintCommandExecute change the base behaviour
 * according to the _isGroupView flag that ApplyFilter sets and the template type that the base
 * print step returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Filters;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Repository.Impl;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.Printing;
using ValmeVan.Domain.Validation;
using ValmeVan.Presentation.Helpers;
using ValmeVan.Presentation.SelectableRepositories;
using ValmeVan.Resources;

namespace ValmeVan.Presentation.ViewModel.Details {
    /// <summary>
    /// Also implements IDetailsWithKey, and CurrentKey below supplies that key.
    /// </summary>
    public class SecuredObjectsViewModel :
        DetailsBaseViewModel<mgo_ohrobj>, IDetailsWithKey {

        /// <summary>
        /// Static, so every constructor call replaces the print service that all instances of this
        /// view model use.
        /// </summary>
        private static IOhrObjPrintService _ohrobjPrintService;

        // сервисы
        private IOrganizationsRepository _orgRepos;
        private IAddressesRepository _addrRepos;
        private IDocumentsRepository _docRepos;
        private IMainDictionary _dicRepos;
        private IUvdRepository _uvdRepos;
        private ISecuredObjectsRepository _objRepos;
        private ISecuredObjectsTipRepository _objtipRepos;
        private IEmployeesRepository _kliRepos;
        private IDkDocumentsRepository _dkRepos;
        private IWorkersRepository _workRepos;
        private IWeaponRoomsRepository _kxoRepos;
        private IServicesRepository _servRepos;
        private ISecuredObjectsTipRepository _soTypeRepository;
        private IDhDocumentsRepository _dhRepos;
        private INmoDictRepository _nmoRepos;

        /// <summary>
        /// Set by ApplyFilter only when the list holds a document's objects. DeleteEntity reads it
        /// to decide between unlinking an object and deleting it.
        /// </summary>
        private bool _isGroupView;

        public ISecuredObjectsRepository SORepos {
            get { return _objRepos; }
            set { _objRepos = value; }
        }

        public SelectSecuredObjTypeViewModel SecObjTypeVM { get; private set; }

        /// <summary>
        /// Документ, по которому выбирался объект
        /// </summary>
        public Guid ParentDocId { get; set; }

        /// <summary>
        /// Returns Guid.Empty when nothing is selected, so callers can test the key without
        /// checking for null.
        /// </summary>
        public Guid CurrentKey {
            get { return SelectedEntity != null ? SelectedEntity.UidOhrobj : Guid.Empty; }
        }

        /// <summary>
        /// Программные категории ОО
        /// </summary>
        List<mgo_slov> _progTypes;
        /// <summary>
        /// Loaded from the main dictionary once, on first read, and cached for the life of the
        /// instance.
        /// </summary>
        public List<mgo_slov> SlovProgTypes {
            get {
                return (_progTypes ?? (_progTypes =
                    MainDict.Entities.Where(r => r.nomsl == 7053)
                            .ToList()));
            }
        }

        /// <summary>
        /// Список для выбора АО
        /// </summary>
        List<mgo_slov> _slovAo;
        /// <summary>
        /// Built once from the UVD repository and not reloaded afterwards. Each entry keeps the UVD
        /// Guid as a string in rdesc and its name_ao in rdescf.
        /// </summary>
        public List<mgo_slov> SlovAo {
            get {
                if (_slovAo == null) {
                    // Leaves out the record whose key is Guid.Empty and sorts the rest by name_ao.
                    var uvdList = _uvdRepos.Entities.Where(u => u.UidUvd != Guid.Empty).OrderBy(u => u.name_ao);
                    var aoList = new List<mgo_slov>();

                    foreach (var uvd in uvdList) {
                        aoList.Add(new mgo_slov() { rdesc = uvd.UidUvd.ToString(), rdescf = uvd.name_ao });
                    }
                    _slovAo = aoList;
                }
                return _slovAo;
            }
        }

        /// <summary>
        /// Список для выбора ОМ
        /// </summary>
        List<mgo_slov> _slovAOnmo;
        /// <summary>
        /// Cached after the first read, like the other lookup lists.
        /// </summary>
        public List<mgo_slov> SlovAOnmo {
            get {
                if (_slovAOnmo == null) {
                    // Keeps only codes that end in "00", so every kept code has at least two
                    // characters and the Substring below cannot fail.
                    var nmoList = _nmoRepos.Entities.Where(m => m.kodnmo != null && m.kodnmo.EndsWith("00")).OrderBy(m => m.name2);
                    var nmoSlov = new List<mgo_slov>();

                    foreach (var nmo in nmoList) {
                        // Only the first two characters of the code are stored. For example, a
                        // code "4500" gives rdesc "45".
                        nmoSlov.Add(new mgo_slov() { rdesc = nmo.kodnmo.Substring(0, 2), rdescf = nmo.name2 });
                    }

                    _slovAOnmo = nmoSlov;
                }
                return _slovAOnmo;
            }
        }

        /// <summary>
        /// Типы учреждения (7027).
        /// </summary>
        static List<mgo_slov> _slovTipOrg;
        /// <summary>
        /// The backing field is static, so the first instance that reads this list fills it for all
        /// later instances, and it is never reloaded.
        /// </summary>
        public List<mgo_slov> SlovTipOrg {
            get {
                if (_slovTipOrg == null) {
                    // Leaves out archived entries (arc true) and sorts by rdesc.
                    _slovTipOrg = MainDict.Entities.OrderBy(o => o.rdesc).Where(r => r.arc == false && r.nomsl == 7027).ToList();
                }
                return _slovTipOrg;
            }
        }

        /// <summary>
        /// Типы объектов
        /// </summary>
        List<mgo_slov> _slovOhrObjTip;
        /// <summary>
        /// Uses the type's icode as the key and namekrat as the text, in the order the repository
        /// returns them.
        /// </summary>
        public List<mgo_slov> SlovOhrObjTip {
            get {
                if (_slovOhrObjTip == null) {
                    var soTypeList = _soTypeRepository.Entities;
                    var tipOhList = new List<mgo_slov>();

                    foreach (var type in soTypeList) {
                        tipOhList.Add(new mgo_slov() { rdesc = type.icode, rdescf = type.namekrat });
                    }
                    _slovOhrObjTip = tipOhList;
                }
                return _slovOhrObjTip;
            }
        }

        /// <summary>
        /// Список ОМ
        /// </summary>
        List<mgo_slov> _slovOm;
        /// <summary>
        /// Holds every non-null NMO code, sorted by name2, with the full code as the key.
        /// </summary>
        public List<mgo_slov> SlovOm {
            get {
                if (_slovOm == null) {
                    var nmoList = _nmoRepos.Entities.Where(m => m.kodnmo != null).OrderBy(m => m.name2);
                    var nmoSlov = new List<mgo_slov>();

                    foreach (var nmo in nmoList) {
                        nmoSlov.Add(new mgo_slov() { rdesc = nmo.kodnmo, rdescf = nmo.name2 });
                    }

                    _slovOm = nmoSlov;
                }
                return _slovOm;
            }
        }

        /// <summary>
        /// Состояния объектов
        /// </summary>
        List<mgo_slov> _slovStatus;
        /// <summary>
        /// Same one-time load as SlovProgTypes, but sorted by rdesc.
        /// </summary>
        public List<mgo_slov> SlovStatus {
            get {
                return (_slovStatus ??
                    (_slovStatus = MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.nomsl == 7035).ToList()));
            }
        }

        /// <summary>
        /// Ответственные за объект
        /// </summary>
        List<mgo_slov> _slovInspector;
        /// <summary>
        /// Only workers with a login are included, sorted by surname field f. The login becomes the
        /// key and GetFamIO() becomes the display text.
        /// </summary>
        public List<mgo_slov> SlovInspector {
            get {
                if (_slovInspector == null) {
                    var inspectors = _workRepos.Entities.Where(w => w.login != null).OrderBy(w => w.f);
                    var insSlov = new List<mgo_slov>();
                    foreach (var inspector in inspectors) {
                        insSlov.Add(new mgo_slov() { rdesc = inspector.login, rdescf = inspector.GetFamIO() });
                    }
                    _slovInspector = insSlov;
                }
                return _slovInspector;
            }
        }

        /// <summary>
        /// Can run only when at least one object is passed and a license is present.
        /// </summary>
        public RelayCommand<ObservableCollection<mgo_ohrobj>> ConfirmDownloaded { get; private set; }
        public RelayCommand<ObservableCollection<mgo_ohrobj>> CopySecuredObjectInAnotherOrg { get; private set; }
        /// <summary>
        /// Команда для проверки объекта ОФ.
        /// </summary>
        public RelayCommand<ObservableCollection<mgo_ohrobj>> CheckDataFromChopCommand { get; protected set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public SecuredObjectsViewModel(ISecuredObjectsRepository objRepos,
                                       IOrganizationsRepository orgRepos,
                                       IAddressesRepository addrRepos,
                                       IDocumentsRepository docRepos,
                                       IMainDictionary dicRepos,
                                       IUvdRepository uvdRepos,
                                       IEmployeesRepository kliRepos,
                                       IWorkersRepository workRepos,
                                       ISecuredObjectsTipRepository objtipRepos,
                                       IDkDocumentsRepository dkRepos,
                                       IWeaponRoomsRepository kxoRepos,
                                       IServicesRepository servRepos,
                                       ISecuredObjectsTipRepository soTypeRepository,
                                       IDhDocumentsRepository dhRepos,
                                       INmoDictRepository nmoRepos,
                                       IOhrObjPrintService ohrobjPrintService
            ) : base(objRepos) {

            _ohrobjPrintService = ohrobjPrintService;
            _dhRepos = dhRepos;
            _orgRepos = orgRepos;
            _addrRepos = addrRepos;
            _docRepos = docRepos;
            _dicRepos = dicRepos;
            _uvdRepos = uvdRepos;
            _objRepos = objRepos;
            _objtipRepos = objtipRepos;
            _kliRepos = kliRepos;
            _dkRepos = dkRepos;
            _workRepos = workRepos;
            _kxoRepos = kxoRepos;
            _servRepos = servRepos;
            _soTypeRepository = soTypeRepository;
            _nmoRepos = nmoRepos;

            // The locator lookup is skipped in design mode, so SecObjTypeVM stays null there.
            // ClearFilters checks for that null.
            if (!IsInDesignMode) {
                var locator = Application.Current.Resources["Locator"];
                if (locator != null) {
                    SecObjTypeVM = ((ViewModelLocator)locator).SelectSecuredObjType;
                }
            }

            // Clears the downloaded flag on the passed objects through the facade and then reloads
            // the list so the change shows.
            ConfirmDownloaded = new RelayCommand<ObservableCollection<mgo_ohrobj>>(objects => {
                InjectionKernelHelper.Get<SecuredObjectsFacade>().ClearDownloadedFlag(objects.ToList());
                ApplyFilter(true, false);
            }, items => (items != null && items.Count > 0) && ProgramContext.HaveLicense);

            // Copies each passed object into one organization the user picks. Allowed only for
            // users with can_full who are not admins, and only with a license.
            CopySecuredObjectInAnotherOrg = new RelayCommand<ObservableCollection<mgo_ohrobj>>((sos) => {
                var orgs = _orgRepos.Entities.Where(o => (o.pr_status == 1 || o.pr_status == 2));
                // Only organizations with pr_status 1 or 2 are offered. Grouping by name, OGRN and
                // case number keeps one record per combination, and that record's label becomes
                // the dictionary key shown in the dialog.
                var selectableOrgs = orgs.GroupBy(o => new {
                    o.namekrat,
                    o.ogrn,
                    o.delo_num
                }).ToList().Select(g => g.FirstOrDefault())
                                                           .ToDictionary(o => o.namekrat + " (Дело №" + o.delo_num + ", ОГРН: " + o.ogrn + ")", o => (object)o);

                // The dialog returns the chosen dictionary value or null. Null means the user
                // cancelled, and nothing is copied.
                var selectedOrg = ((App)Application.Current).WndManager.ShowHintDialog(selectableOrgs, "");
                if (selectedOrg != null) {
                    var uidUl = ((mgo_ul)selectedOrg).UidUl;
                    var soFacade = InjectionKernelHelper.Get<SecuredObjectsFacade>();
                    foreach (var so in sos) {
                        soFacade.CopySecuredObject(so, uidUl);
                    }
                    ((App)Application.Current).WndManager.ShowInfoMessage("Операция выполнена");
                }
            }, (items) => (items != null && items.Count > 0) && ProgramContext.CurrentUser.can_full && !ProgramContext.CurrentUser.IsAdmin && ProgramContext.HaveLicense);

            // Checks the objects' data. Allowed only in the Server program type, for non-admin
            // users with can_full, with a license and a non-empty selection.
            CheckDataFromChopCommand = new RelayCommand<ObservableCollection<mgo_ohrobj>>(
                (items) => {
                    if (((App)Application.Current).WndManager.ShowQuestionMessage("Подтверждение проверки объектов. Продолжить?")) {
                        // A non-empty message from the related-tables check stops the operation
                        // and is shown to the user instead.
                        var relatedTablesMessage = InjectionKernelHelper.Get<StatusFacade>().CheckDataFromChopInRelatedTables(items);
                        if (string.IsNullOrEmpty(relatedTablesMessage)) {
                            // Only objects with ProgType 1 are sent for checking, even though the
                            // related-tables check above looked at the whole selection.
                            InjectionKernelHelper.Get<SecuredObjectsFacade>().CheckDataFromChop(items.Where(i => i.ProgType == 1).ToList());
                            ((App)Application.Current).WndManager.ShowInfoMessage("Информация проверена.");
                            ApplyFilter(true, false);
                        } else {
                            ((App)Application.Current).WndManager.ShowInfoMessage(relatedTablesMessage);
                        }
                    }
                },
                (items) => (ProgramContext.ProgramType == ProgramTypes.Server) && ProgramContext.CurrentUser.can_full && !ProgramContext.CurrentUser.IsAdmin && ProgramContext.HaveLicense &&
                    items != null && items.Count > 0);
        }

        /// <summary>
        /// Setting all five flags to false makes the field predicate in ApplyFilter pass every row.
        /// </summary>
        public override void ClearFilters() {
            base.ClearFilters();
            MainFilter.pr_pultohr = false;
            MainFilter.pr_video = false;
            MainFilter.pr_knopka = false;
            MainFilter.IsOruzh = false;
            MainFilter.IsSpec = false;

            // SecObjTypeVM can be null in design mode or when no locator resource exists.
            if (SecObjTypeVM != null) {
                SecObjTypeVM.SelectedItem = null;
            }
        }

        /// <summary>
        /// Вкладка - объекты текущей организации, дочерний список документа - объекты документа
        /// </summary>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false) {
            // Reset first so that only the document branch below turns group view back on.
            _isGroupView = false;
            // The base filter runs first, before AllEntitiesQuery is read.
            base.ApplyFilter(false);

            var query = AllEntitiesQuery;

            // In the parent view, rows are limited to the current organization, or Guid.Empty if
            // there is none. In all-database mode nothing is shown until field filtering is asked
            // for.
            if (IsParentView) {
                if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn) {
                    var org = ((App)Application.Current).CurrentOrganization;
                    query = ParentRowsQuery.SecuredObjects(query, org != null ? org.UidUl : Guid.Empty);
                } else if (!filterByFields) {
                    // Режим всей базы: без фильтров по полям данные не выводятся
                    query = query.Where(i => i == null);
                }
            } else if (ParentDocId != Guid.Empty) {
                // объекты документа
                _isGroupView = true;
                // The document branch replaces the base query completely with the document's
                // objects.
                query = _objRepos.GetSecuredObjectsForDocument(ParentDocId);
            } else {
                // With no parent view and no document, the predicate matches nothing and the list
                // ends up empty.
                query = query.Where(i => i == null);
            }

            // A false flag adds no restriction, and a true flag keeps only rows whose matching
            // flag is also true. For example, with only pr_video set, rows with pr_video false are
            // dropped and all other flags are ignored.
            if (filterByFields) {
                query = query.Where(i =>
                    (MainFilter.pr_pultohr == false || i.pr_pultohr == MainFilter.pr_pultohr)
                    && (MainFilter.pr_video == false || i.pr_video == MainFilter.pr_video)
                    && (MainFilter.pr_knopka == false || i.pr_knopka == MainFilter.pr_knopka)
                    && (MainFilter.IsOruzh == false || i.IsOruzh == MainFilter.IsOruzh)
                    && (MainFilter.IsSpec == false || i.IsSpec == MainFilter.IsSpec));
            }

            // Replaces the collection instead of updating it, sorted by object name.
            EntityItems = new ObservableCollection<mgo_ohrobj>(query.OrderBy(i => i.nameobj));
        }

        /// <summary>
        /// Удаление
        /// </summary>
        public override void DeleteEntity() {
            // In a document's list the object is unlinked from ParentDocId, not deleted. This
            // needs a selected entity.
            if (_isGroupView) {
                var response = _dhRepos.DeleteByParentDocumentIdAndSecObjKey(ParentDocId, SelectedEntity.UidOhrobj);
                // An empty response means success, and the list is reloaded. Any other text is
                // shown as a warning and the list stays as it was.
                if (String.IsNullOrEmpty(response)) {
                    ApplyFilter(true, false);
                } else {
                    ((App)Application.Current).WndManager.ShowWarningMessage(response);
                }
            } else {
                base.DeleteEntity();
            }
        }

        public override mgo_shablons PrintCommandExecute() {
            var templete = base.PrintCommandExecute();

            // The base print step returns null when no template was chosen. The template is
            // returned either way.
            if (templete != null) {
                // Only Word and RTF templates get extra handling here: the selected entity's
                // organization and all selected objects are passed to the print service. Other
                // template types do nothing more.
                switch (templete.tipshablon) {
                    case (short)TemplateTypes.Word:
                    case (short)TemplateTypes.RTF:
                        _ohrobjPrintService.DocPrint(SelectedEntity.mgo_ul, templete, SelectedEntities.ToList());
                        break;
                }
            }

            return templete;
        }

        /// <summary>
        /// New objects can be created only in the organization view, never in a document's list.
        /// </summary>
        public override bool CanCreateItem(bool allowCreateForAdmin) {
            return base.CanCreateItem(allowCreateForAdmin) && IsParentView;
        }

        /// <summary>
        /// Publishes the current selection to the application object, or null when there is none,
        /// so other parts of the application can read it.
        /// </summary>
        public override void SelectedEntitiesChanged() {
            base.SelectedEntityChanged();
            if (SelectedEntities != null) {
                ((App)Application.Current).SelectedSecuredObjects = SelectedEntities.ToList();
            } else {
                ((App)Application.Current).SelectedSecuredObjects = null;
            }
        }

    }
}
