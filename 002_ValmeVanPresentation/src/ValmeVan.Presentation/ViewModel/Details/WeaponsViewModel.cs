/*
 * Provides the data behind a weapon records grid, with entities of type mgo_kxo_or, and its
 * commands. ApplyFilter builds one query in stages. It first picks a scope: an organization, one
 * weapon room, a document, or the whole database. It then applies the main and advanced field
 * filters and a tab-specific filter, and fills in related data row by row before the result
 * becomes EntityItems. The command handlers confirm with the user, pass the checked rows to
 * WeaponsFacade and usually call ApplyFilter again. The lookup lists are loaded lazily and cached
 * on first access.
 */
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace ValmeVan.Presentation.ViewModel.Details
{

    /// <summary>
    ///  Оружие
    /// </summary>
    public class WeaponsViewModel : DetailsBaseViewModel<mgo_kxo_or>, IDetailsWithKey
    {
        /// <summary>
        /// Used directly rather than through a repository, both to list weapon rooms for copying
        /// and for the per-row manager and address lookups in ApplyFilter; all of these reads use
        /// AsNoTracking.
        /// </summary>
        readonly BellatorContext _context; // главный контекст 

        #region Field

        /// <summary>
        ///  Репозиторий 
        /// </summary>
        private IWeaponsRepository _repository;

        /// <summary>
        ///  Репозиторий оружия ККС
        /// </summary>
        private IDgDocumentsRepository _dgRepos;

        /// <summary>
        ///  Репозиторий кодов оружия
        /// </summary>
        private IGunCodesRepository _guncRepos;

        /// <summary>
        ///  Репозиторий основного справочника
        /// </summary>
        private IMainDictionary _mainDictionary;

        /// <summary>
        ///  Репозиторий УВД
        /// </summary>
        private IUvdRepository _uvdRepos;

        /// <summary>
        /// Репозиторий для сотрудников (при вводе данных)
        /// </summary>
        private IWorkersRepository _workRepos;

        /// <summary>
        ///  Репозиторий оружейных комн.
        /// </summary>
        private IWeaponRoomsRepository _kxoRepos;

        /// <summary>
        ///  Репозиторий калибров
        /// </summary>
        private IGunCalibrsRepository _calRepos;

        /// <summary>
        /// Set only by ApplyFilter, and true only when rows were loaded for ParentDocId;
        /// DeleteEntity reads it to decide whether to remove the document link or the record
        /// itself.
        /// </summary>
        private bool _isGroupView;

        /// <summary>
        /// Cache for SlovProgTypes; null until the first read.
        /// </summary>
        private List<mgo_slov> _progTypes;

        /// <summary>
        ///  Признак зараж.аэрозолей
        /// </summary>
        private List<mgo_slov> _slovAO;

        /// <summary>
        ///  Типы организаций (мест хранения)
        /// </summary>
        private static List<mgo_slov> _slovTipOrg;

        /// <summary>
        ///  Статусы предприятий
        /// </summary>
        private List<mgo_slov> _slovStatus;

        /// <summary>
        ///  Состояния оружия
        /// </summary>
        private List<mgo_slov> _slovSostOr;

        /// <summary>
        ///  Вид оружия
        /// </summary>
        private List<mgo_slov> _slovGunKind;

        /// <summary>
        ///  Типы оружия
        /// </summary>
        private List<mgo_slov> _slovGunType;

        /// <summary>
        ///  Справочник калибров (можно было использовать типизированный, но это раньше было нельзяЫ!!!)
        /// </summary>
        private List<mgo_slov> _slovCaliber;

        /// <summary>
        /// Справочник Проверяюших. 
        /// </summary>
        private List<mgo_slov> _slovInspector;


        #endregion

        #region Properties

        /// <summary>
        ///  Текущий репозиторий
        /// </summary>
        public IWeaponsRepository WeaponsRepository
        {
            get { return _repository; }
            set { _repository = value; }
        }

        /// <summary>
        /// Used only when UidKxo is empty, as the document whose weapons ApplyFilter loads and from
        /// which DeleteEntity removes a weapon in group view.
        /// </summary>
        public Guid ParentDocId { get; set; }

        /// <summary>
        ///  Координаты конкретной оружейной комнаты.
        /// </summary>
        public Guid UidKxo { get; set; }


        /// <summary>
        ///  Техническое (не представленное на экранной форме) свойство, содержащее ключ текущей записи (в данном случае - оружия).
        ///  Оно позволяет выводить имя записи под селектором сущности.
        /// </summary>
        public Guid CurrentKey { get { return SelectedEntity == null ? Guid.Empty : SelectedEntity.UidKxoor; } }

        /// <summary>
        /// The first read queries MainDict for entries with nomsl 7053 and keeps the list; unlike
        /// the other dictionary lists it is neither sorted nor filtered by arc.
        /// </summary>
        public List<mgo_slov> SlovProgTypes
        {
            get
            {
                return _progTypes ??
                       (_progTypes = MainDict.Entities.Where(r => r.nomsl == 7053).ToList());
            }
        }

        /// <summary>
        ///  Признак зараж.аэрозолей
        /// </summary>
        public List<mgo_slov> SlovAO
        {
            get
            {
                if (_slovAO == null)
                {
                    // Builds the list from organizations' UVD entries, skipping an empty UidUvd:
                    // rdesc holds the key as a string, rdescf holds name_ao, sorted by name_ao.
                    var uvd = _uvdRepos.Entities.Where(w => w.UidUvd != Guid.Empty).OrderBy(w => w.name_ao);
                    var newSlov = new List<mgo_slov>();
                    foreach (var item in uvd) newSlov.Add(new mgo_slov() { rdesc = item.UidUvd.ToString(), rdescf = item.name_ao });
                    _slovAO = newSlov;
                }
                return _slovAO;
            }
        }

        /// <summary>
        ///  Типы организаций (мест хранения)
        /// </summary>
        public List<mgo_slov> SlovTipOrg
        {
            get
            {
                // The cache field is static, so the first instance to read this fills it and every
                // later instance of the class reuses the same list; it holds non-archived entries
                // with nomsl 7027, sorted by rdesc.
                return _slovTipOrg ??
                       (_slovTipOrg =
                        MainDict.Entities.OrderBy(o => o.rdesc).Where(r => r.arc == false && r.nomsl == 7027).ToList());
            }
        }

        /// <summary>
        ///  Статусы предприятий
        /// </summary>
        public List<mgo_slov> SlovStatus => _slovStatus ?? (_slovStatus = MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.nomsl == 7035 && r.arc == false).ToList());

        /// <summary>
        ///  Состояния оружия
        /// </summary>
        public List<mgo_slov> SlovSostOr => _slovSostOr ?? (_slovSostOr = MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.nomsl == 7009).ToList());

        /// <summary>
        ///  Вид оружия
        /// </summary>
        public List<mgo_slov> SlovGunKind => _slovGunKind ?? (_slovGunKind = _mainDictionary.Entities.OrderBy(s => s.rdesc).Where(r => r.nomsl == 7030).ToList());

        /// <summary>
        ///  Типы оружия
        /// </summary>
        public List<mgo_slov> SlovGunType => _slovGunType ?? (_slovGunType = _mainDictionary.Entities.OrderBy(s => s.rdesc).Where(r => r.nomsl == 7029).ToList());

        /// <summary>
        ///  Справочник калибров (можно было использовать типизированный, но это раньше было нельзяЫ!!!)
        /// </summary>
        public List<mgo_slov> SlovCaliber
        {
            get
            {
                if (_slovCaliber == null)
                {
                    // Turns each caliber row into a dictionary entry sorted by code: rnumber is
                    // cast to short into valsl and code goes into rdesc.
                    var res = _calRepos.Entities.OrderBy(c => c.code);
                    var newSlov = new List<mgo_slov>();
                    foreach (var item in res) newSlov.Add(new mgo_slov() { valsl = (short)item.rnumber, rdesc = item.code });
                    _slovCaliber = newSlov;
                }
                return _slovCaliber;
            }
        }

        /// <summary>
        ///  Проверяющие (сотрудники с логином).
        /// </summary>
        public List<mgo_slov> SlovInspector
        {
            get
            {
                if (_slovInspector == null)
                {
                    // Only workers with a non-null login are listed, sorted by f; rdesc holds the
                    // login and rdescf holds the GetFamIO result.
                    var worker = _workRepos.Entities.Where(w => w.login != null).OrderBy(w => w.f);
                    var newSlov = new List<mgo_slov>();
                    foreach (var item in worker) newSlov.Add(new mgo_slov() { rdesc = item.login, rdescf = (item.GetFamIO()) });
                    _slovInspector = newSlov;
                }
                return _slovInspector;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Проспекать оружие (в конкретном Акте Контрольного отстрела).
        /// </summary>
        public RelayCommand<ObservableCollection<mgo_kxo_or>> ControlShootingCommand { get; private set; }

        /// <summary>
        /// Сверить введённые данные с данными из ЧОП (в конкретном Акте Контрольного отстрела).
        /// </summary>
        public RelayCommand<ObservableCollection<mgo_kxo_or>> CheckDataFromChopCommand { get; protected set; }

        /// <summary>
        ///  Скопировать оружие в другую КХО.
        /// </summary>
        public RelayCommand<ObservableCollection<mgo_kxo_or>> CopyGunToAnotherKxo { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the repositories and the main context, then builds the three commands; each
        /// command receives the collection of checked rows, and its second lambda decides when it
        /// can run.
        /// </summary>
        public WeaponsViewModel(IWeaponsRepository repository
            , IDgDocumentsRepository dgRepos
            , IGunCodesRepository guncRepos
            , IMainDictionary mainDictionary
            , IUvdRepository uvdRepos
            , IWorkersRepository workRepos
            , IWeaponRoomsRepository kxoRepos
            , IGunCalibrsRepository calRepos
            , BellatorContext context
            )
            : base(repository)
        {
            _context      = context;
            _repository   = repository;
            _dgRepos      = dgRepos;
            _guncRepos    = guncRepos;
            _mainDictionary = mainDictionary;
            _uvdRepos     = uvdRepos;
            _workRepos    = workRepos;
            _kxoRepos     = kxoRepos;
            _calRepos     = calRepos;


            ControlShootingCommand = new RelayCommand<ObservableCollection<mgo_kxo_or>>(
                guns =>
                {
                    // The dialog opens with the current date filled in; if the user clears the
                    // date, DateTime.Now is used again.
                    string comment = "Укажите дату и номер Акта контрольного отстрела";
                    DateTime Date = DateTime.Now;
                    var selectDateAndNumberViewModel =
                            WndManager.ShowSelectDateAndNumberDialog(Date, comment);

                    // On cancel nothing is saved and the grid is left as it is.
                    if (selectDateAndNumberViewModel.OkResult)
                    {
                        Date = selectDateAndNumberViewModel.Date ?? DateTime.Now;
                        string number = selectDateAndNumberViewModel.Number;
                        // Every checked row is passed with the same date and number, then
                        // ApplyFilter reloads the grid so the change shows.
                        InjectionKernelHelper.Get<WeaponsFacade>().SetControlShooting(guns.ToList(), Date, number);
                        ApplyFilter();
                    }
                },
                guns => guns != null && guns.Count > 0
                );

            // Enabled only in the Chop program type, for a user with can_full who is not an admin,
            // with a license and at least one checked row.
            CheckDataFromChopCommand = new RelayCommand<ObservableCollection<mgo_kxo_or>>(
                items =>
                {
                    if (((App)Application.Current).WndManager.ShowQuestionMessage("Подтверждение проверки оружия. Продолжить?"))
                    {
                        // Only checked rows with ProgType 1 are passed on; the rest are left out.
                        // The info message is shown even when none qualify.
                        InjectionKernelHelper.Get<WeaponsFacade>().CheckDataFromChop(items.Where(i => i.ProgType == 1).ToList());
                        ((App)Application.Current).WndManager.ShowInfoMessage("Информация проверена.");
                        ApplyFilter();
                    }
                },
                items => ProgramContext.ProgramType == ProgramTypes.Chop && ProgramContext.CurrentUser.can_full && !ProgramContext.CurrentUser.IsAdmin && ProgramContext.HaveLicense && (items != null && items.Count > 0)
                );

            // Needs the same rights as the check command but works in any program type; after
            // copying, the grid is not reloaded, because the copies belong to another room.
            CopyGunToAnotherKxo = new RelayCommand<ObservableCollection<mgo_kxo_or>>(
                                                  guns =>
                                                  {
                                                      StringBuilder text = new StringBuilder();
                                                      text.AppendLine("Для выбора будет выведен список только действующих KXO действующих предприятий.");
                                                      text.AppendLine("Из выбранных записей будет скопировано только оружие (патроны и спец. средства не копируются).");
                                                      text.AppendLine("Продолжить?");

                                                      if (((App)Application.Current).WndManager.ShowQuestionMessage(text.ToString()))
                                                      {
                                                          // Lists active rooms (pr_status 1, pr_kxo 1) of
                                                          // active organizations, then groups them in memory
                                                          // by their display label, so identical labels get a
                                                          // suffix: two rooms labelled "A, ОГРН: 1, КХО: B"
                                                          // become "A, ОГРН: 1, КХО: B" and "A, ОГРН: 1, КХО:
                                                          // B (2)". This keeps ToDictionary from failing on a
                                                          // duplicate key.
                                                          Dictionary<string, object> data = _context.mgo_kxo
                                                              .AsNoTracking()
                                                              .Include("mgo_ul")
                                                              .Where(w => w.pr_status == 1 && w.pr_kxo == 1 && w.mgo_ul.pr_status == 1)
                                                              .AsEnumerable()
                                                              .GroupBy(k => k.mgo_ul.namekrat + ", ОГРН: " + k.mgo_ul.ogrn + ", КХО: " + k.kxo_name)
                                                              .SelectMany(g => g.Select((k, i) => new { Key = i == 0 ? g.Key : g.Key + " (" + (i + 1) + ")", Kxo = k }))
                                                              .ToDictionary(x => x.Key, x => (Object)x.Kxo);

                                                          // The dialog returns the value of the chosen entry,
                                                          // or null when the user cancels, in which case
                                                          // nothing is copied.
                                                          var selectedItem = ((App)Application.Current).WndManager.ShowHintDialog(data, "");
                                                          if (selectedItem != null)
                                                          {
                                                              // Every dictionary value is an mgo_kxo, so the cast
                                                              // holds; only the room key is passed to the facade
                                                              // with all checked rows.
                                                              mgo_kxo kxo = (mgo_kxo)selectedItem;
                                                              InjectionKernelHelper.Get<WeaponsFacade>().CopyGunToAnotherKxo(guns.ToList(), kxo.UidKxo);
                                                              ((App)Application.Current).WndManager.ShowInfoMessage("Операция выполнена.");
                                                          }
                                                      }
                                                  },
                                                  items => items != null && items.Count > 0 && ProgramContext.CurrentUser.can_full && !ProgramContext.CurrentUser.IsAdmin && ProgramContext.HaveLicense);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clearing pr_arenda to false means ApplyFilter applies no filter on that field.
        /// </summary>
        public override void ClearFilters()
        {
            base.ClearFilters();
            MainFilter.pr_arenda = false;
        }

        /// <summary>
        /// Получить список оружия с учётом режима просмотра и набора фильтров.
        /// </summary>
        /// <param name="filterAll">Не используется.</param>
        /// <param name="filterByFields">
        /// Фильтровать или нет (для сброса). 
        /// true  - применять фильтры по полям. 
        /// false - только выборка по родителю и вкладке
        /// </param>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // Reset on every call so that only a document load sets group view.
            _isGroupView = false;

            // The base filtering runs first; filterAll is not used here.
            base.ApplyFilter(false);

            // Первоначальная выборка из БД:
            IQueryable<mgo_kxo_or> qSelect = AllEntitiesQuery;

            // Keeps only rows whose uidoc is null.
            qSelect = qSelect
                .Where(i => i.uidoc == null);


            // Выборка по контексту (собственнику) либо конкретной оружейной комнате.
            if (IsParentView)
            {
                // In parent view the scope is the current organization, unless all-database mode
                // is on.
                if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn)
                {
                    // Групповая выборка с заданным владельцем
                    if (((App)System.Windows.Application.Current).CurrentOrganization != null)
                    {
                        // The key is copied into a local so the query compares against a value,
                        // not the App object.
                        var uidUl = ((App)System.Windows.Application.Current).CurrentOrganization.UidUl;
                        qSelect = qSelect.Where(i => i.mgo_kxo.UidUl == uidUl);
                    }
                    else
                    {
                        // With no current organization, only rows whose UidKxoor is null are kept.
                        qSelect = qSelect.Where(i => i.UidKxoor == null);
                    }
                }
                else
                {
                    // Режим всей базы: без фильтров по полям данные не выводятся
                    if (!filterByFields)
                    {
                        // i == null matches no row, so in all-database mode the grid stays empty
                        // until field filters are applied.
                        qSelect = qSelect.Where(i => i == null);
                    }
                }
            }
            else
            {
                // Outside parent view a chosen room takes priority over a document.
                if (UidKxo != Guid.Empty)
                {
                    // Выборка для конкретной комнаты.
                    qSelect = qSelect.Where(i => i.UidKxo == UidKxo);
                }
                // Загружаем список оружия для заданного документа из актов контрольного отстрела
                else if (ParentDocId != Guid.Empty)
                {
                    // Marks the list as document-based, which changes how DeleteEntity works.
                    _isGroupView = true;
                    // Replaces the query built so far, including the uidoc condition, with the
                    // repository's query for the document.
                    qSelect = WeaponsRepository.GetWeaponsForDocument(ParentDocId);
                }
                else qSelect = qSelect.Where(i => i == null);

            }


            // Варианты выборки по фильтрам - повторная выборка из первоначальной:
            if (filterByFields)
            {
                #region Filters

                // Each condition is skipped when its filter value is empty: series must match
                // exactly, number and name match as substrings, and pr_arenda restricts only when
                // it is true.
                qSelect = qSelect.Where(c =>
                    (string.IsNullOrEmpty(MainFilter.orseria) || c.orseria == MainFilter.orseria)
                    &&
                    (string.IsNullOrEmpty(MainFilter.ornomer) || c.ornomer.Contains(MainFilter.ornomer))
                    &&
                    (string.IsNullOrEmpty(MainFilter.orname) || c.orname.Contains(MainFilter.orname))
                    &&
                    (MainFilter.pr_arenda == false || c.pr_arenda == MainFilter.pr_arenda)
                    );

                // The advanced filters reach the owning organization through mgo_kxo.mgo_ul and
                // are added only when set.
                if (AdvancedFilter.UidUvd != Guid.Empty)
                    qSelect = qSelect.Where(i => i.mgo_kxo.mgo_ul.UidUvd == AdvancedFilter.UidUvd);
                if (!string.IsNullOrWhiteSpace(AdvancedFilter.NameKrat))
                    qSelect = qSelect.Where(i => i.mgo_kxo.mgo_ul.namekrat.Contains(AdvancedFilter.NameKrat));
                // A null or zero type or status means no filter.
                if ((AdvancedFilter.TipOrg ?? 0) != 0)
                    qSelect = qSelect.Where(i => i.mgo_kxo.mgo_ul.tiporg == AdvancedFilter.TipOrg);
                if ((AdvancedFilter.StatusOrg ?? 0) != 0)
                    qSelect = qSelect.Where(i => i.mgo_kxo.mgo_ul.pr_status == AdvancedFilter.StatusOrg);

                // Both date bounds are inclusive; setting only one of them leaves the range open
                // on the other side.
                if (AdvancedFilter.DateFrom != null)
                    qSelect = qSelect.Where(c => c.datekontr >= AdvancedFilter.DateFrom);
                if (AdvancedFilter.DateTo != null)
                    qSelect = qSelect.Where(c => c.datekontr <= AdvancedFilter.DateTo);

                // sostor, ProgType and the creation-date bounds follow the same pattern: each is
                // applied only when not null.
                if (MainFilter.sostor != null)
                    qSelect = qSelect.Where(i => i.sostor == MainFilter.sostor);
                if (AdvancedFilter.DateFromStatus != null)
                    qSelect = qSelect.Where(c => c.datedo >= AdvancedFilter.DateFromStatus);
                if (AdvancedFilter.DateToStatus != null)
                    qSelect = qSelect.Where(c => c.datedo <= AdvancedFilter.DateToStatus);
                if (AdvancedFilter.DateFromPriem != null)
                    qSelect = qSelect.Where(c => c.dateot >= AdvancedFilter.DateFromPriem);
                if (AdvancedFilter.DateToPriem != null)
                    qSelect = qSelect.Where(c => c.dateot <= AdvancedFilter.DateToPriem);
                if (MainFilter.ProgType != null)
                    qSelect = qSelect.Where(i => i.ProgType == MainFilter.ProgType);
                if (AdvancedFilter.DateAddFrom != null)
                    qSelect = qSelect.Where(c => c.DateAdd >= AdvancedFilter.DateAddFrom);
                if (AdvancedFilter.DateAddTo != null)
                    qSelect = qSelect.Where(c => c.DateAdd <= AdvancedFilter.DateAddTo);
                #endregion
            }

            // Shared by both switches below: the totals tab fills it with summary rows, and the
            // join branch fills it with the enriched entities.
            var newEntities = new List<mgo_kxo_or>();


            #region Filter decision
            // Варианты выборки в зависимости от выбранной вкладки.
            switch (SelectedSelectorTag)
            {
                    #region Totals

                // The first switch narrows by tab. The Act tabs add sostor == 0 to the code_gun
                // condition of the matching All tab, and an unknown tag adds no filter.
                case "FirstSelectedTag":
                    qSelect = qSelect.Where(i => i.sostor == 0);
                    break;

                case "DataGrid_Act_Or":
                    qSelect = qSelect.Where(i => i.sostor == 0 && i.code_gun > 23);
                    break;

                case "DataGrid_Act_Patron":
                    qSelect = qSelect.Where(i => i.sostor == 0 && i.code_gun == 1);
                    break;
                case "DataGrid_Act_OtherOr":
                    qSelect = qSelect.Where(i => i.sostor == 0 && i.code_gun == 2);
                    break;
                case "DataGrid_Act_SS":
                    qSelect = qSelect.Where(i => i.sostor == 0 && (i.code_gun == 3 || i.code_gun == 4 || i.code_gun == 5 || i.code_gun == 6));
                    break;

                case "DataGrid_All_Or":
                    qSelect = qSelect.Where(i => i.code_gun > 23);
                    break;

                case "DataGrid_All_Patron":
                    qSelect = qSelect.Where(i => i.code_gun == 1);
                    break;

                case "DataGrid_All_OtherOr":
                    qSelect = qSelect.Where(i => i.code_gun == 2);
                    break;

                case "DataGrid_All_SS":
                    qSelect = qSelect.Where(i => i.code_gun == 3 || i.code_gun == 4 || i.code_gun == 5 || i.code_gun == 6);
                    break;

                    #endregion

                // Builds one summary row per weapon name from rows with sostor 0. For example,
                // rows named X with kolp 2 and 3 become one row with kolp 5, a new random key, and
                // code_gun and UidKxo taken from the first row in the group.
                case "DataGrid_Or_Total":
                    qSelect = qSelect.Where(i => i.sostor == 0);
                    var lnq = qSelect.GroupBy(or => or.orname).OrderBy(g => g.Key);
                    foreach (var item in lnq.Select(g => new { OrName = g.Key, CurentGroup = g }))
                    {
                        newEntities.Add(new mgo_kxo_or()
                        {
                            UidKxoor = Guid.NewGuid(),
                            orname = item.OrName,
                            kolp = item.CurentGroup.Sum(s => s.kolp),
                            code_gun = item.CurentGroup.FirstOrDefault().code_gun,
                            UidKxo = item.CurentGroup.FirstOrDefault().UidKxo
                        });
                    }
                    // From here the query works on the in-memory summary rows; this tag has no
                    // case in the second switch, so they are not joined with gun codes.
                    qSelect = newEntities.AsQueryable();
                    qSelect = qSelect.OrderBy(i => i.orname);
                    break;
            }

            // The second switch enriches rows for every list tab; DataGrid_All has no case above,
            // so it gets no tab filter but is still enriched here.
            switch (SelectedSelectorTag)
            {
                case "FirstSelectedTag":
                case "DataGrid_Act_Or":
                case "DataGrid_Act_Patron":
                case "DataGrid_Act_OtherOr":
                case "DataGrid_Act_SS":
                case "DataGrid_All":
                case "DataGrid_All_Or":
                case "DataGrid_All_Patron":
                case "DataGrid_All_OtherOr":
                case "DataGrid_All_SS":
                    // Points the gun code repository at the same context before the join, so the
                    // GroupJoin with DefaultIfEmpty runs as one left join over that context; rows
                    // without a matching code get a null gc.
                    _guncRepos.Context = Repository.Context;
                    // Выборка с присоединением кодов оружия (левое соединение).
                    var queryGunCode = qSelect
                        .GroupJoin(_guncRepos.Entities, or => or.code_gun, guncode => (int?)guncode.code_gun, (or, guncodes) => new { or, guncodes })
                        .SelectMany(ao => ao.guncodes.DefaultIfEmpty(),
                            (ao, gc) => new
                            {
                                or = ao.or,
                                mgo_kxo = ao.or.mgo_kxo,
                                gc = gc,
                                ul = ao.or.mgo_kxo.mgo_ul,
                                uvd = ao.or.mgo_kxo.mgo_ul.mgo_uvd
                            });

                    // The gun kind, type and caliber filters need the joined gc, so they can only
                    // be added here, after the join.
                    if (filterByFields)
                    {
                        if (AdvancedFilter.GunKind != null)
                            queryGunCode = queryGunCode.Where(i => i.gc.kindgun_code == (int?)AdvancedFilter.GunKind);
                        if (AdvancedFilter.GunType != null)
                            queryGunCode = queryGunCode.Where(i => i.gc.type_gun_code == (int?)AdvancedFilter.GunType);
                        if (AdvancedFilter.GunCaliber != null)
                            queryGunCode = queryGunCode.Where(i => i.gc.calibr_code1 == AdvancedFilter.GunCaliber);
                    }

                    // Enumerating runs the query; for each row two more queries read the
                    // organization's manager and address.
                    foreach (var rec in queryGunCode)
                    {
                        // The manager is found by the organization's NachUidKli; if there is none,
                        // UlRuk stays null.
                        var kli = _context.mgo_kli.AsNoTracking().FirstOrDefault(s => s.UidKli == (Guid?)(rec.ul.NachUidKli));

                        // Takes the active address of tip 2 or 3 with the latest dateot.
                        var addr = _context.mgo_address.AsNoTracking().OrderByDescending(s => s.dateot).FirstOrDefault(s => s.ParentUid == rec.ul.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);
                        // Copies the projected code, room, organization and UVD onto the entity,
                        // so the grid can show them without further loading.
                        rec.or.GunCode = rec.gc;
                        rec.or.mgo_kxo = rec.mgo_kxo;
                        rec.@or.mgo_kxo.mgo_ul = rec.ul;
                        rec.@or.mgo_kxo.mgo_ul.mgo_uvd = rec.uvd;
                        rec.or.UlRuk = (kli?.GetFIO());
                        // With no address found, the text still becomes " (тел. )".
                        rec.or.UlAdres = ((addr?.addr_full) + " (тел. " + addr?.telefon + ")");

                        newEntities.Add(rec.or);
                    }

                    qSelect = newEntities.AsQueryable();

                    // Enriched lists are sorted by name, then series, then number.
                    qSelect = qSelect.OrderBy(i => i.orname).ThenBy(i => i.orseria).ThenBy(i => i.ornomer);
                    break;
            }

            #endregion

            // The collection is built from whichever query or in-memory list each path left in
            // qSelect.
            EntityItems = new ObservableCollection<mgo_kxo_or>(qSelect);
        }

        /// <summary>
        ///  Удалить текущее оружие.
        /// </summary>
        public override void DeleteEntity()
        {
            // In group view the weapon is only removed from the document. An empty or null result
            // means success and reloads the grid; any other text is shown as a warning.
            if (_isGroupView)
            {
                var res = _dgRepos.DeleteByDocumentIdAndWeaponKey(ParentDocId, SelectedEntity.UidKxoor);
                if (string.IsNullOrEmpty(res)) ApplyFilter();
                else ((App)Application.Current).WndManager.ShowWarningMessage(res);
            }
            else base.DeleteEntity();
        }

        /// <summary>
        ///  Создавать оружие можно только в выбранной оружейной комнате.
        /// </summary>
        public override bool CanCreateItem(bool allowCreateForAdmin)
        {
            // Besides the base rights check, a room must be chosen, so in organization or document
            // view creating is disabled.
            return base.CanCreateItem(allowCreateForAdmin) && UidKxo != Guid.Empty;
        }

        /// <summary>
        /// Сменить статус отмеченных записей.
        /// </summary>
        /// <param name="items">
        /// Набор отмеченных записей
        /// </param>
        public override string StatusCommandExecute(ObservableCollection<mgo_kxo_or> items)
        {
            // The room key is read from SelectedEntity before any status change, so the room's
            // flag can be recalculated afterwards.
            string ret = "";
            Guid uidKxo = SelectedEntity.UidKxo;

            // The restore path applies only when exactly one row is checked and its datedo is set
            // to something other than GlobalDictionary.MinMySqlDate.
            if (SelectedEntities != null && SelectedEntities.Count == 1 &&
                SelectedEntities[0].datedo != null && SelectedEntities[0].datedo != GlobalDictionary.MinMySqlDate)
            {
                if (((App)Application.Current).WndManager.ShowQuestionMessage(
                    "Если оружие было снято с учета по ошибке, то нажмите Да, \r\n а иначе надо завести оружие заново."))
                {
                    // Clears the removal: status 0 with no date, recorded under the current user's
                    // login; ret stays empty on this path.
                    WeaponsRepository.ChangeStatus(
                        SelectedEntities[0],
                        new StatusData
                        {
                            Status = 0,
                            StatusDateDo = null,
                            LoginStatus = ProgramContext.CurrentUser.login
                        });
                }
            }
            else
            {
                // Every other case uses the base status change, whose message text is returned.
                ret = base.StatusCommandExecute(items);
            }

            // Runs on both paths and even when the user declined, recalculating the flag only for
            // the room of the selected entity.
            var roomFacade = InjectionKernelHelper.Get<WeaponRoomsFacade>();
            var kxos = _kxoRepos.Entities.Where(k => k.UidKxo == uidKxo).ToList();
            roomFacade.RecalcFlagForKxo(kxos, null);
            return ret;
        }


        /// <summary>
        /// Получить оружейную комнату (с координатами), в которой находится оружие (тоже с координатами).
        /// </summary>
        /// <param name="weaponKey">Координаты оружия</param>
        public mgo_kxo GetWeaponRoomByWeapon(object weaponKey)
        {
            // With no key the application's current weapon room is returned instead.
            if (weaponKey == null)
                return ((App)Application.Current).CurrentWeaponRoom;

            mgo_kxo kxo = null;
            // The key is cast to mgo_kxo_or and reloaded through the repository; if no weapon is
            // found the method returns null.
            mgo_kxo_or weapon = _repository.GetEntityByEntity(weaponKey as mgo_kxo_or);
            if (weapon != null)
                kxo = _kxoRepos.Entities.FirstOrDefault(k => k.UidKxo == weapon.UidKxo);
            return kxo;
        }

        #endregion
    }
}
