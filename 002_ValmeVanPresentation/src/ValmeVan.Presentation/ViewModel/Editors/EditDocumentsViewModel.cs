/*
 * A partial editor view model for a document record (the Doc entity). It keeps references to many
 * repositories, a database context and an exam booking service, and turns dictionary tables and
 * exchange-service results into lists for the editor. Most lookup lists are rebuilt on every read
 * and reshaped into mgo_slov pairs, with rdesc as the key and rdescf as the display text. The
 * selected year and month are stored in _curYear and _curMonth. NextMonth and PrevMonth change
 * them and raise change notifications, so the month header and SchedulesFromCollector are read
 * again. String constants hold property names for change notifications.
 */
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Presentation.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Doc = ValmeVan.Domain.Entities.mgo_doc;
using DocRekv = ValmeVan.Domain.Entities.mgo_docrekv;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    using System.ComponentModel;
    using System.Windows;

    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Helpers;
    using ValmeVan.Domain.Repository;
    using ValmeVan.Domain.Services;
    using ValmeVan.Domain.Services.NouServices;

    using System.Data;

    /// <summary>
    /// Документы
    /// </summary>
    public partial class EditDocumentsViewModel : EditorBaseViewModel<Doc>
    {
        #region Fields

        /// <summary>
        /// Queried directly by SlovRegionCode for the mgo_slovkodregion table, without going
        /// through a repository.
        /// </summary>
        private BellatorContext _context;
        private IGunCodesRepository _gunCodesRepository;
        private IPoDocumentsRepository _poRepos;
        private IDocRekvRepository _rekvRepos;
        private IWeaponsRepository _orRepos;
        private IDgDocumentsRepository _dgRepos;
        private IDkDocumentsRepository _dkRepos;
        /// <summary>
        /// Maps an organization's tiporg to category codes; SlovKodKat and SlovKodKatByOrg use
        /// those codes to filter dictionary 7034.
        /// </summary>
        private ITipOrgRepository _tiporgRepos;
        private IEmployeesRepository _kliRepos;
        private ISecuredObjectsRepository _soRepos;
        private IOrganizationsRepository _orgsRepos;
        private IWeaponRoomsRepository _wrRepos;
        public IDocSrokRepository _docSrocRepos;
        public ISlovSoRepository _slovsoRepos;
        IDocumentsRepository _docRepos;
        IUvdRepository _uvdRepos;
        IWorkersRepository _workRepos;
        ILicOrRepository _licOrRepos;
        ExamBookingService _examBookingService;
        private DateTime? _preselectedDate;
        /// <summary>
        /// Backing fields for the month navigation commands. Each is created on its first read, and
        /// the same instance is returned after that.
        /// </summary>
        private RelayCommand _nextMonthCommand;
        private RelayCommand _prevMonthCommand;

        #endregion Fields

        #region Properties

        public Type ChildItemType { get; set; }

        /// <summary>
        /// When set, its count is the minimum number of free slots a schedule needs to stay in
        /// SchedulesFromCollector.
        /// </summary>
        public List<object> ChildItems { get; set; }

        public object DocParent { get; set; }

        /// <summary>
        /// Добавление нового документа с типом. Позволяет сразу перейти в режим редактирования,
        /// не проходя через Command.OnNewEntity
        /// </summary>
        /// <returns></returns>
        public short? SelectedNewTipDoc { get; set; }


        /// <summary>
        /// True when the current organization's tiporg is not 107. It reads Application.Current on
        /// every get and caches nothing.
        /// </summary>
        public bool IsNoChopOrg
        {
            get
            {
                return ((App) Application.Current).CurrentOrganization.tiporg != 107;
            }
        }

        /// <summary>
        /// Computed on each read from CurrentEntity.doc_status; true for any status other than 34.
        /// </summary>
        public bool IsNoSend
        {
            get
            {
                return CurrentEntity.doc_status != 34;
            }
        }

        /// <summary>
        /// Computed on each read from CurrentEntity.tipdoc; true for any document type other than
        /// 14.
        /// </summary>
        public bool IsNoLko
        {
            get
            {
                return CurrentEntity.tipdoc != 14;
            }
        }

        /// <summary>
        /// Builds a new list on each read from the educational organizations that
        /// ChopBookingService returns for the entity's parent and the current region. Each pair's
        /// key becomes rdesc as text and its value becomes rdescf. For example, key 12 with value
        /// "A" gives rdesc "12" and rdescf "A". Any exception is shown in a message box and
        /// whatever was added so far is returned, which may be an empty list.
        /// </summary>
        public List<mgo_slov> ListNou
        {
            get
            {

                var list = new List<mgo_slov>();
                try
                {
                    // The region is parsed with int.Parse, so a non-numeric region throws
                    // FormatException, which the catch below handles.
                    var orgs = new ChopBookingService().GetEducationalOrgs(CurrentEntity.ParentUid, int.Parse(ProgramContext.CurrentUvd.region));
                    foreach (var pair in orgs)
                    {
                        list.Add(new mgo_slov()
                        {
                            rdesc = pair.Key.ToString(),
                            rdescf = pair.Value
                        });
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
                return list;
            }
        }


        /// <summary>
        /// Maps each entry of SchedulesFromNou to a pair. The schedule id as text is the key, and
        /// the display text is the date as day.month.year hour:minute followed by the units in
        /// parentheses.
        /// </summary>
        public List<mgo_slov> SlovSchedulesNou
        {
            get
            {
                var list = new List<mgo_slov>();
                foreach (var data in SchedulesFromNou)
                {
                    list.Add(new mgo_slov()
                    {
                        rdesc = data.ExamScheduleId.ToString(),
                        rdescf = string.Format("{0:dd.MM.yyyy HH:mm} ({1})", data.DateAndTime, data.Units)
                    });
                }
                return list;
            }
        }


        #region CurYearMonthString and related

        public RelayCommand NextMonthCommand
        {
            // The command is created lazily on first access and reused, so bindings always get the
            // same instance.
            get { return _nextMonthCommand ?? (_nextMonthCommand = new RelayCommand(NextMonth)); }
        }
        public RelayCommand PrevMonthCommand
        {
            get { return _prevMonthCommand ?? (_prevMonthCommand = new RelayCommand(PrevMonth)); }
        }
        /// <summary>
        /// Starts from day 1 of the selected month and adds one month, so the year rolls over:
        /// month 12 of year Y becomes month 1 of year Y+1. Both notifications are raised so the
        /// header text and the schedule list refresh together.
        /// </summary>
        private void NextMonth()
        {
            var date = new DateTime(_curYear, _curMonth, 1).AddMonths(1);
            _curYear = date.Year;
            _curMonth = date.Month;
            RaisePropertyChanged("CurYearMonthString");
            RaisePropertyChanged("SchedulesFromCollector");
        }
        /// <summary>
        /// Mirrors NextMonth: month 1 of year Y becomes month 12 of year Y-1. Day 1 always exists,
        /// so building the date cannot fail for a valid month.
        /// </summary>
        private void PrevMonth()
        {
            var date = new DateTime(_curYear, _curMonth, 1).AddMonths(-1);
            _curYear = date.Year;
            _curMonth = date.Month;
            RaisePropertyChanged("CurYearMonthString");
            RaisePropertyChanged("SchedulesFromCollector");
        }
        /// <summary>
        /// Produces the year, a comma and the month name from the culture that
        /// CultureHelper.GetRusCulture returns. Day 1 is used only to build a valid DateTime for
        /// formatting.
        /// </summary>
        public string CurYearMonthString
        {
            get
            {
                var date = new DateTime(_curYear, _curMonth, 1);
                return _curYear + ", " + date.ToString("MMMM", CultureHelper.GetRusCulture());
            }
        }

        #endregion


        #region CHOD implementation

        /// <summary>
        /// Calls the exchange service on every read with the current commission code and
        /// organization number; nothing is cached.
        /// </summary>
        public List<School> SchoolsFromCollector
        {
            get {
                return ExchangeService.GetSchoolsFromCollector(((App)Application.Current).CurrentUvd.ComissionCode, ((App)Application.Current).CurrentOrganization.ChopNum);                
            }
        }

        /// <summary>
        /// Returns an empty list when CurrentEntity.keyso is blank. Otherwise it fetches schedules
        /// for the selected year and month. If ChildItems is set, only schedules whose LeftSlots is
        /// at least the child count are kept: with 3 child items, a schedule with 2 slots is
        /// dropped and one with 3 stays. A null ChildItems skips the filter.
        /// </summary>
        public List<Schedule> SchedulesFromCollector
        {
            get
            {
                var list = new List<Schedule>();
                if (!string.IsNullOrWhiteSpace(CurrentEntity.keyso))
                {               
                    list = ExchangeService.GetSchedulesFromCollector(((App)Application.Current).CurrentUvd.ComissionCode
                        , CurrentEntity.keyso, _curYear, _curMonth, ((App)Application.Current).CurrentOrganization.ChopNum);
                }
                if (ChildItems != null)
                    list = list.Where(r => r.LeftSlots >= ChildItems.Count()).ToList();
                return list;
            }
        }

        public Schedule SelectedSchedule { get; set; }

        public List<mgo_slov> SlovMedForma 
        { 
            // The non-archived entries of dictionary 7057, re-queried on each read.
            get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7057).ToList(); } 
        }

        /// <summary>
        /// Коды регионов для автомата "Выбор комиссии"
        /// </summary>
        public List<mgo_slov> SlovRegionCode
        {
            get
            {
                // Region code "47" is excluded and rows are ordered by CommissionPp. kodregion
                // becomes the key and CommissionPp the display text.
                var query = _context.mgo_slovkodregion.Where(w => w.kodregion != "47")
                    .OrderBy(o => o.CommissionPp);

                var list = new List<mgo_slov>();

                foreach (var filial in query)
                {
                    list.Add(new mgo_slov()
                    {
                        rdesc = filial.kodregion,
                        rdescf = filial.CommissionPp
                    });
                }

                return list;
            }
        }

        public List<mgo_slov> SlovKodKatByOrg
        {
            get
            {
                // With a current organization, only the category codes of tiporg rows matching its
                // tiporg are used; otherwise the codes from all rows are used. If the
                // organization's tiporg has no rows, the result is empty.
                var kodkat = ((App)Application.Current).CurrentOrganization != null
                    ? _tiporgRepos.Entities.Where(t => t.tiporg == ((App)(System.Windows.Application.Current)).CurrentOrganization.tiporg).Select(t => t.kodkategorii).ToList()
                    : _tiporgRepos.Entities.Select(t => t.kodkategorii).ToList();

                return MainDict.Entities.Where(r => r.arc == false && kodkat.Contains(r.valsl) && r.nomsl == 7034).ToList(); ;
            }
        }
        public List<mgo_slov> SlovKodKat
        {
            get
            {
                // Same lookup as SlovKodKatByOrg, with one difference.
                var kodkat = ((App)Application.Current).CurrentOrganization != null
                    ? _tiporgRepos.Entities.Where(t => t.tiporg == ((App)(System.Windows.Application.Current)).CurrentOrganization.tiporg).Select(t => t.kodkategorii).ToList()
                    : _tiporgRepos.Entities.Select(t => t.kodkategorii).ToList();
                // Falls back to every category code when the organization's tiporg matched
                // nothing, so an unmapped organization type still gets the full list instead of
                // none.
                if (!kodkat.Any())
                    kodkat = _tiporgRepos.Entities.Select(t => t.kodkategorii).ToList();
                return MainDict.Entities.Where(r => r.arc == false && kodkat.Contains(r.valsl) && r.nomsl == 7034).ToList(); ;
            }
        }

        /// <summary>
        /// Словарь обследований для чода
        /// </summary>
        public mgo_slov TypeOfServiceChod1
        {
            get
            {
                // Returns the first non-archived entry of dictionary 7050 with valsl 1, or null if
                // there is none. The following Chod properties repeat this with valsl 2 to 7.
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7050 && r.valsl==1).Select(s=>s).FirstOrDefault();
            }
        }

        public mgo_slov TypeOfServiceChod2
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 2).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChod3
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 3).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChod4
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 4).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChod5
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 5).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChod6
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 6).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChod7
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 7).Select(s => s).FirstOrDefault();
            }
        }

        /// <summary>
        /// Словарь обследований для додэ
        /// </summary>
        public mgo_slov TypeOfServiceChdd1
        {
            get
            {
                // Same pattern on dictionary 7051: returns the first non-archived entry with valsl
                // 1, or null. The Chdd properties after it use valsl 2 to 8.
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 1).Select(s => s).FirstOrDefault();
            }
        }

        public mgo_slov TypeOfServiceChdd2
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 2).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChdd3
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 3).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChdd4
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 4).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChdd5
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 5).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChdd6
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 6).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChdd7
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 7).Select(s => s).FirstOrDefault();
            }
        }
        public mgo_slov TypeOfServiceChdd8
        {
            get
            {
                return MainDict.Entities
                    .Where(r => r.arc == false && r.nomsl == 7051 && r.valsl == 8).Select(s => s).FirstOrDefault();
            }
        }
        #endregion


        /// <summary>
        /// Видимость кнопки для смены номера Акта ППСО и ППРА
        /// </summary>
        public const string CanChangeAktPpPropertyName = "CanChangeAktPp";
        /// <summary>
        /// Starts false, so the button for changing the act number is hidden until something sets
        /// it.
        /// </summary>
        private bool _canChangeAktPp = false;
        #endregion Properties

        #region DkDocument

        /// <summary>
        /// The property-name constants here and below are the exact strings passed in change
        /// notifications. Renaming a property without updating its constant stops the binding from
        /// refreshing.
        /// </summary>
        public const string DkDocumentsPrikazPropertyName = "DkDocumentsPrikaz";

        #endregion DkDocument

        #region DgDocument

        public const string DgDocumentsRslaPropertyName = "DgDocumentsRsla";

        #endregion DgDocument

        #region DocProvider
        public const string DocProvULPropertyName = "DocProvUL";

        #endregion DocProvider

        #region Отправки

        public const string DocRekvPrimPropertyName = "DocRekvPrim";

        public const string DocRekvPunktPropertyName = "DocRekvPunkt";

        public const string DocRekvKudaPropertyName = "DocRekvKuda";

        public const string DocRekvKomuPropertyName = "DocRekvKomu";

        public const string DocRekvAdresPropertyName = "DocRekvAdres";

        #endregion Отправки

        public const string OrNamePropertyName = "OrName";

        /// <summary>
        /// Backing field for the property named by OrNamePropertyName.
        /// </summary>
        private string _orName;

        public const string ItemsGunPropertyName = "ItemsGun";
        

        public const string ItemsDkPropertyName = "ItemsDk";

        public const string IsEnabledReshCkPropertyName = "IsEnabledReshCk";
        
        private bool _isEnabledReshCkt;
        public const string IsEnabledUlNameSovmPropertyName = "IsEnabledUlNameSovm";
        
        /// <summary>
        /// Backing field for the property named by IsEnabledUlNameSovmPropertyName; it defaults to
        /// false.
        /// </summary>
        private bool _isEnabledUlNameSovm;
    }
}
