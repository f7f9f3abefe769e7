/*
 * Backs the editor for one organization record (mgo_ul), or for several at once in multiple-edit
 * mode. SetCurrentEntity must run first. It loads the organization through the base editor, resets
 * the change and readiness flags, and fetches or creates a first address, a matching second
 * address and a licence document. It then hooks PropertyChanged handlers onto each of them and
 * starts tracking. The handlers stamp edit dates and logins, switch the visibility of the address
 * and licence groups, and expand the abbreviations in the short name. SaveCommandMethod checks
 * dates and any touched address or licence, then saves the organization. Only after that does it
 * save the companion records marked ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Gui.Controls.AutoComplete;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Extensions;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Facade;
using System.ComponentModel;
using ValmeVan.Presentation.Services;
using Ninject;
using System.Data;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    /// <summary>
    /// Editor view model for mgo_ul. Members used below but not declared here, such as
    /// CurrentEntity, Repository, IsNew, Mode, IsMultipleEdit, ChangedProperties, MainDict and the
    /// save pipeline, come from EditorBaseViewModel and the wider program.
    /// </summary>
    public class EditOrganizationsViewModel : EditorBaseViewModel<mgo_ul>
    {
        // __SERVICES__

        /// <summary>
        /// Контекст БД.
        /// </summary>       
        private readonly BellatorContext _context;

        /// <summary>
        /// хранилище данных о Работниках.
        /// </summary>       
        private readonly IWorkersRepository _workRepos;
        /// <summary>
        /// хранилище данных о УВД.
        /// </summary>       
        private readonly IUvdRepository _uvdRepos;
        /// <summary>
        /// хранилище данных о Сотрудниках ЧОП.
        /// </summary>       
        private readonly IEmployeesRepository _kliRepos;
        /// <summary>
        /// хранилище данных о Документах.
        /// </summary>       
        private readonly IDocumentsRepository _docRepos;
        /// <summary>
        /// хранилище данных об Адресах.
        /// </summary>       
        private readonly IAddressesRepository _addrRepos;
        /// <summary>
        /// хранилище данных о Регионах.
        /// </summary>       
        private readonly IRegionsRepository _regionsRepository;
        /// <summary>
        /// хранилище данных об Улицах.
        /// </summary>       
        private readonly IStreetsRepository _streetsRepository;
        /// <summary>
        /// хранилище данных об Организациях
        /// </summary>       
        private readonly IOrganizationsRepository _orgRepos;

        // __SERVICES__ END
        
        #region flags

        /// <summary>
        /// Был ли изменен адресУР
        /// </summary>
        private bool _adresurChanged;

        /// <summary>
        /// Был ли изменен адресФакт
        /// </summary>
        private bool _adresfaktChanged;

        /// <summary>
        /// Был ли изменен ЛЧОД
        /// </summary>
        private bool _lchodChanged;

        /// <summary>
        /// Флаг готовности к сохранению данных об адресе
        /// </summary>
        private bool _adresurOK;

        /// <summary>
        /// Флаг готовности к сохранению данных о адресе
        /// </summary>
        private bool _adresfaktOK;

        /// <summary>
        /// Флаг готовности к сохранению данных о ЛЧОД
        /// </summary>
        private bool _lchodOK;

        #endregion

        #region demand

        /// <summary>
        /// Each string is passed to RaisePropertyChanged and must match its property's name
        /// exactly, or bound controls will not refresh.
        /// </summary>
        public const string Addr1TypeEnabledPropertyName = "Addr1TypeEnabled";
        public const string Address2VisibilityPropertyName = "Address2Visibility";
        public const string LicVisibilityPropertyName = "LicVisibility";
        public const string LchodVisibilityPropertyName = "LchodVisibility";
        public const string IsCreationPropertyName = "IsCreation";
        public const string AdresUrPropertyName = "AdresUr";
        public const string AdresFaktPropertyName = "AdresFakt";
        public const string PoliceDepartmentsPropertyName = "PoliceDepartments";
        public const string SelectedPoliceDept1PropertyName = "SelectedPoliceDept1";
        public const string SelectedPoliceDept2PropertyName = "SelectedPoliceDept2";
        public const string LchodDocPropertyName = "LchodDoc";

        /// <summary>
        /// Режим - МВД или ЧОП
        /// </summary>
        public bool IsPoliceDepartmentProgram
        {
            // Read from ProgramContext on every call, so it follows whatever program type is in
            // effect at that moment. CanExecuteSaveCommandMethod uses it to choose between the
            // shorter and the longer set of required fields.
            get
            {
                return ProgramContext.ProgramType == ProgramTypes.PoliceDepartment;
            }
        }

        /// <summary>
        /// Признак доступности 1 адреса
        /// </summary>
        public bool Addr1TypeEnabled
        {
            get
            {
                return _addr1TypeEnabled;
            }

            set
            {
                // The equality check skips the notification when the same value is assigned again.
                // The other properties in this region use the same pattern, so re-setting a value
                // never refreshes bindings.
                if (_addr1TypeEnabled == value)
                {
                    return;
                }

                var oldValue = _addr1TypeEnabled;
                _addr1TypeEnabled = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(Addr1TypeEnabledPropertyName);
            }
        }

        /// <summary>
        /// Starts as true, so the first address type selector is enabled by default.
        /// </summary>
        private bool _addr1TypeEnabled = true;

        /// <summary>
        /// Видимость 2 адреса
        /// </summary>
        public Visibility Address2Visibility
        {
            get
            {
                return _addr2Visibility;
            }

            set
            {
                // Visibility is a value type, so this compares the enum values directly. Setting
                // Collapsed twice in a row, as SetCurrentEntity and GetAddrByKeyF can do, raises
                // at most one notification.
                if (_addr2Visibility == value)
                {
                    return;
                }

                var oldValue = _addr2Visibility;
                _addr2Visibility = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(Address2VisibilityPropertyName);
            }
        }

        /// <summary>
        /// The second address group starts hidden. AdresUr_PropertyChanged, SetCurrentEntity and
        /// GetAddrByKeyF are what switch it on or off.
        /// </summary>
        private System.Windows.Visibility _addr2Visibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Видимость группы Лицензии
        /// </summary>
        public Visibility LicVisibility
        {
            get
            {
                return _licVisibility;
            }

            set
            {
                if (_licVisibility == value)
                {
                    return;
                }

                var oldValue = _licVisibility;
                _licVisibility = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(LicVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The licence group starts hidden. SetCurrentEntity and the tiporg branch of
        /// CurrentEntity_PropertyChanged show it only for organization types 1 and 107.
        /// </summary>
        private System.Windows.Visibility _licVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Видимость группы ЛЧОД
        /// </summary>
        public Visibility LchodVisibility
        {
            get
            {
                return _lchodVisibility;
            }

            set
            {
                if (_lchodVisibility == value)
                {
                    return;
                }

                var oldValue = _lchodVisibility;
                _lchodVisibility = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(LchodVisibilityPropertyName);
            }
        }

        /// <summary>
        /// Hidden by default. In the shown code it becomes visible only when the organization type
        /// is 107.
        /// </summary>
        private System.Windows.Visibility _lchodVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Режим редактирования (Создание/Изменение) 
        /// </summary>
        public bool IsCreation
        {
            get
            {
                return _isCreation;
            }

            set
            {
                if (_isCreation == value)
                {
                    return;
                }

                var oldValue = _isCreation;
                _isCreation = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(IsCreationPropertyName);
            }
        }

        /// <summary>
        /// Starts as true. SetCurrentEntity recomputes it on every load: an empty key list means
        /// creation.
        /// </summary>
        private System.Boolean _isCreation = true;

        /// <summary>
        /// Адрес 1
        /// </summary>
        public mgo_address AdresUr
        {
            get
            {
                return _adresUr;
            }

            set
            {
                // A different address object raises the notification. Edits made inside the same
                // object do not pass through this setter.
                if (_adresUr == value)
                {
                    return;
                }

                var oldValue = _adresUr;
                _adresUr = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(AdresUrPropertyName);
            }
        }

        /// <summary>
        /// An empty address exists from construction, so the SelectedPoliceDept1 setter can read
        /// AdresUr.na_cd_reg before SetCurrentEntity loads the real address.
        /// </summary>
        private mgo_address _adresUr = new mgo_address();

        /// <summary>
        /// Адрес 2
        /// </summary>
        public mgo_address AdresFakt
        {
            get
            {
                return _adresFakt;
            }

            set
            {
                if (_adresFakt == value)
                {
                    return;
                }

                var oldValue = _adresFakt;
                _adresFakt = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(AdresFaktPropertyName);
            }
        }

        private mgo_address _adresFakt = new mgo_address();

        /// <summary>
        /// Органы полиции
        /// </summary>
        public List<mgo_slstrmom> PoliceDepartments
        {
            get
            {
                // Can return null. SetRegion assigns null after every region pick, so anything
                // bound to this list must tolerate a null value as well as an empty one.
                return _policeDepartments;
            }

            set
            {
                if (_policeDepartments == value)
                {
                    return;
                }

                var oldValue = _policeDepartments;
                _policeDepartments = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(PoliceDepartmentsPropertyName);
            }
        }

        /// <summary>
        /// Starts as an empty list rather than null. It is filled by street searches and by the
        /// preload in SetCurrentEntity.
        /// </summary>
        private List<mgo_slstrmom> _policeDepartments = new List<mgo_slstrmom>();

        /// <summary>
        /// Выбранный орган полиции
        /// </summary>
        public mgo_slstrmom SelectedPoliceDept1
        {
            get
            {
                return _selectedPoliceDept1;
            }

            set
            {
                if (_selectedPoliceDept1 == value)
                {
                    return;
                }

                var oldValue = _selectedPoliceDept1;
                _selectedPoliceDept1 = value;

                // кладем в Адрес 1 регион и область
                // Изменилась регион
                if (_selectedPoliceDept1 != null && _selectedPoliceDept1.DepName != null && !string.IsNullOrWhiteSpace(_selectedPoliceDept1.FullName))
                {
                    // A department that has a DepName and a non-blank FullName overwrites Address
                    // 1's region code with the department's code. It also writes fixed region name
                    // and KodRegion values, and blanks the district and city so nothing from an
                    // earlier region stays behind.
                    AdresUr.na_cd_reg = _selectedPoliceDept1.DepName.na_cd_reg;
                    AdresUr.obl = "Г. МОСКВА";
                    AdresUr.KodRegion = "77";
                    AdresUr.ron = "";
                    AdresUr.gor = "";
                }
                else if (AdresUr.na_cd_reg != null && AdresUr.na_cd_reg.Contains("Z001.Z045") && AdresUr.na_cd_reg.Length > 9)
                {
                    // Изменилась улица, а регион уже выбран у орг в виде код_Z001.Z045 (а то у нас нельзя выбрать на карте Z045, можно только на уровне МВД)
                    AdresUr.na_cd_reg = AdresUr.na_cd_reg.Substring(0, 9);
                    // The else branch runs when the selection is null, has no DepName or has a
                    // blank FullName, and the stored code contains Z001.Z045 and is longer than
                    // nine characters. The code is cut to its first nine characters: for example,
                    // Z001.Z045.Z123 (14 characters) becomes Z001.Z045. KodRegion is then forced
                    // as in the first branch. In every other case the address is left as it was.
                    AdresUr.KodRegion = "77";
                }

                // Update bindings, no broadcast
                RaisePropertyChanged(SelectedPoliceDept1PropertyName);
            }
        }

        /// <summary>
        /// Holds the department picked for Address 1. It is only read back by the getter. Its
        /// effect on the address happens once, inside the setter.
        /// </summary>
        private mgo_slstrmom _selectedPoliceDept1;

        /// <summary>
        /// Выбранный орган полиции для Адреса 2
        /// </summary>
        public mgo_slstrmom SelectedPoliceDept2
        {
            get
            {
                return _selectedPoliceDept2;
            }

            set
            {
                if (_selectedPoliceDept2 == value)
                {
                    return;
                }

                var oldValue = _selectedPoliceDept2;
                _selectedPoliceDept2 = value;

                // кладем в Адрес 2 регион и область
                // Изменилась регион
                if (_selectedPoliceDept2 != null && _selectedPoliceDept2.DepName != null && !string.IsNullOrWhiteSpace(_selectedPoliceDept2.FullName))
                {
                    // Same rule as SelectedPoliceDept1, applied to AdresFakt. A department with a
                    // DepName and a non-blank FullName replaces the region code, sets the fixed
                    // region name and KodRegion, and clears the district and city.
                    AdresFakt.na_cd_reg = _selectedPoliceDept2.DepName.na_cd_reg;
                    AdresFakt.obl = "Г. МОСКВА";
                    AdresFakt.KodRegion = "77";
                    AdresFakt.ron = "";
                    AdresFakt.gor = "";
                }
                else if (AdresFakt.na_cd_reg != null && AdresFakt.na_cd_reg.Contains("Z001.Z045") && AdresFakt.na_cd_reg.Length > 9)
                {
                    // Изменилась улица, а регион уже выбран у орг в виде код_Z001.Z045 (а то у нас нельзя выбрать на карте Z045, можно только на уровне МВД)
                    AdresFakt.na_cd_reg = AdresFakt.na_cd_reg.Substring(0, 9);
                    // The trimming branch for Address 2. A stored code containing Z001.Z045 and
                    // longer than nine characters is shortened to nine characters, and KodRegion
                    // is forced.
                    AdresFakt.KodRegion = "77";
                }

                // Update bindings, no broadcast
                RaisePropertyChanged(SelectedPoliceDept2PropertyName);
            }
        }

        private mgo_slstrmom _selectedPoliceDept2;

        /// <summary>
        /// Лицензия ЧОД
        /// </summary>
        public mgo_doc LchodDoc
        {
            get
            {
                return _lchodDoc;
            }

            set
            {
                if (_lchodDoc == value)
                {
                    return;
                }

                var oldValue = _lchodDoc;
                _lchodDoc = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(LchodDocPropertyName);
            }
        }

        /// <summary>
        /// An empty document until SetCurrentEntity loads one. That happens only for organization
        /// types 1 and 107; for any other type the object already held is kept.
        /// </summary>
        private mgo_doc _lchodDoc = new mgo_doc();

        #endregion

        #region LookUp

        /// <summary>
        /// Все регионы для автозавершения улиц
        /// </summary>
        public IQueryable<mgo_region> AllRegions
        {
            get
            {
                // Returns the repository's query itself, not a list. The consumer's filtering is
                // composed onto it and runs when enumerated.
                return _regionsRepository.Entities;
            }
        }

        /// <summary>
        /// справочник Кодов регионов
        /// </summary>
        public List<mgo_slovkodregion> SlovRegionCode
        {
            get
            {
                // Runs a database query on every read and leaves out the row whose kodregion is
                // "00". SetRegion reads it once per region pick and searches the returned list in
                // memory.
                return
                    _context.mgo_slovkodregion.Where(w => w.kodregion != "00").ToList();
            }
        }

        /// <summary>
        /// справочник Типов адресов
        /// </summary>
        public List<mgo_slov> SlovTipAdresU
        {
            get
            {
                // Dictionary 7021, restricted to valsl 1, 2 and 3. These are the same tip values
                // that AdresUr_PropertyChanged and GetAddrByKeyF branch on. Unlike most lookups
                // here, it does not filter on arc.
                return MainDict.Entities.Where(r => r.nomsl == 7021 && (r.valsl == 1 || r.valsl == 2 || r.valsl == 3)).ToList();
            }
        }

        /// <summary>
        /// справочник типов адреса 2
        /// </summary>
        public List<mgo_slov> SlovTipAdresF
        {
            get
            {
                // Same filter as SlovTipAdresU, but built by its own query, so each list is a
                // separate object.
                return MainDict.Entities.Where(r => r.nomsl == 7021 && (r.valsl == 1 || r.valsl == 2 || r.valsl == 3)).ToList();
            }
        }

        /// <summary>
        /// справочник Типов проведения проверки
        /// </summary>
        public List<mgo_slov> SlovTipTask
        {
            get
            {
                // Only rows of dictionary 7017 with arc false, in the order the query returns
                // them, since no ordering is applied.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7017).ToList();
            }
        }

        /// <summary>
        /// Типы объектов контроля
        /// </summary>
        public List<mgo_slov> SlovTipDoc
        {
            get
            {
                // Non-archived rows of dictionary 7003, fetched anew on each read.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7003).ToList();
            }
        }

        /// <summary>
        /// Статусы для Типов документов
        /// </summary>
        public List<mgo_slov> SlovDocStatus
        {
            get
            {
                // Non-archived rows of dictionary 7008. Like the other dictionary lists, each
                // access creates a new List.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7008).ToList();
            }
        }

        /// <summary>
        /// Услуга 1-308 ГОСТ
        /// </summary>
        public mgo_slov TypeOfServiceChod1
        {
            get
            {
                // Returns null when no non-archived row of dictionary 7050 has valsl 1. Select(s
                // => s) returns each row as it is.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 1).Select(s => s).FirstOrDefault();
            }
        }

        /// <summary>
        /// Услуга 2-112 ГОСТ
        /// </summary>
        public mgo_slov TypeOfServiceChod2
        {
            get
            {
                // Same lookup with valsl 2. Each TypeOfServiceChod getter runs its own query every
                // time it is read.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 2).Select(s => s).FirstOrDefault();
            }
        }

        /// <summary>
        /// Услуга 3-112 ГОСТ
        /// </summary>
        public mgo_slov TypeOfServiceChod3
        {
            get
            {
                // Dictionary 7050 with valsl 3, or null if absent or archived.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 3).Select(s => s).FirstOrDefault();
            }
        }

        /// <summary>
        /// Услуга 4-112 ГОСТ
        /// </summary>
        public mgo_slov TypeOfServiceChod4
        {
            get
            {
                // Dictionary 7050 with valsl 4, or null if absent or archived.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 4).Select(s => s).FirstOrDefault();
            }
        }

        /// <summary>
        /// Услуга 5-112 ГОСТ
        /// </summary>
        public mgo_slov TypeOfServiceChod5
        {
            get
            {
                // Dictionary 7050 with valsl 5, or null if absent or archived.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 5).Select(s => s).FirstOrDefault();
            }
        }

        /// <summary>
        /// Услуга 6-112 ГОСТ
        /// </summary>
        public mgo_slov TypeOfServiceChod6
        {
            get
            {
                // Dictionary 7050 with valsl 6, or null if absent or archived.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 6).Select(s => s).FirstOrDefault();
            }
        }

        /// <summary>
        /// Услуга 7-112 ГОСТ
        /// </summary>
        public mgo_slov TypeOfServiceChod7
        {
            get
            {
                // Dictionary 7050 with valsl 7, or null if absent or archived.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7050 && r.valsl == 7).Select(s => s).FirstOrDefault();
            }
        }

        /// <summary>
        /// справочник Инспекторов (для ComboBox)
        /// </summary>
        public List<mgo_slov> SlovInspector
        {
            get
            {
                // Leaves out workers with no login, the "admin" login and those with arc true,
                // sorted by f. Both rdesc and rdescf receive GetFIO(), so the ComboBox value and
                // its displayed text are the same string.
                var q = _workRepos.Entities.Where(w => w.login != null && w.login != "admin" && w.arc != true).OrderBy(w => w.f);

                var res = new List<mgo_slov>();
                foreach (var mgoWorkerse in q)
                {
                    res.Add(new mgo_slov { rdesc = mgoWorkerse.GetFIO(), rdescf = mgoWorkerse.GetFIO() });
                }
                return res;
            }
        }

        /// <summary>
        /// справочник Инспекторов с сокр-ым ИО (для ComboBox)
        /// </summary>
        public List<mgo_slov> SlovInspectorFamIo
        {
            get
            {
                // Same worker filter and order as SlovInspector, but both fields hold the
                // GetFamIO() form. The stored value therefore differs from SlovInspector's for the
                // same worker.
                var q = _workRepos.Entities.Where(w => w.login != null && w.login != "admin" && w.arc != true).OrderBy(w => w.f);

                var res = new List<mgo_slov>();
                foreach (var mgoWorkerse in q)
                {
                    res.Add(new mgo_slov { rdesc = mgoWorkerse.GetFamIO(), rdescf = mgoWorkerse.GetFamIO() });
                }
                return res;
            }
        }

        /// <summary>
        /// справочник Руководителей контролируемого лица (для ComboBox)
        /// </summary>
        public List<mgo_slov> SlovRuk
        {
            get
            {
                // Reads CurrentEntity.UidUl, so it is only meaningful after SetCurrentEntity has
                // set CurrentEntity. It keeps employees of this organization with pr_status 1 or 2
                // and dolg 1, 2, 4, 10 or 11, sorted by f.
                var q = _kliRepos.Entities.Where(k => k.UidUl == CurrentEntity.UidUl &&
                    (k.pr_status == 1 || k.pr_status == 2) &&
                    (k.dolg == 1 || k.dolg == 2 || k.dolg == 4 || k.dolg == 10 || k.dolg == 11)).OrderBy(k => k.f);

                var res = new List<mgo_slov>();
                foreach (var kli in q)
                {
                    // Runs one dictionary lookup per employee to find the status name in
                    // dictionary 7035. rdesc holds the employee key as text. rdescf is the full
                    // name followed by the status in parentheses, for example "name (status)", or
                    // just the bare name when no status row exists.
                    var statusMgo_slov = MainDict.Entities.FirstOrDefault(r => r.nomsl == 7035 && r.valsl == kli.pr_status);
                    if (statusMgo_slov != null)
                        res.Add(new mgo_slov { rdesc = kli.UidKli.ToString(), rdescf = kli.GetFIO() + " (" + statusMgo_slov.rdesc + ")" });
                    else
                        res.Add(new mgo_slov { rdesc = kli.UidKli.ToString(), rdescf = kli.GetFIO() });
                }
                return res;
            }
        }

        /// <summary>
        /// справочник УВД (для ComboBox)
        /// </summary>
        public List<mgo_slov> SlovMolrr
        {
            get
            {
                // Sorted by name_ao but displays name_bellator, so the visible order follows
                // name_ao rather than the shown text. rdesc holds UidUvd as a string.
                var q = _uvdRepos.Entities.OrderBy(u => u.name_ao);

                var res = new List<mgo_slov>();
                foreach (var uvd in q)
                {
                    res.Add(new mgo_slov { rdesc = uvd.UidUvd.ToString(), rdescf = uvd.name_bellator });
                }
                return res;
            }
        }

        /// <summary>
        /// справочник Субъектов Профилактики (для ComboBox)
        /// </summary>
        public List<mgo_slov> SlovImns
        {
            get
            {
                // Sorted by valsl before filtering. Where keeps that order, so the list comes out
                // ordered by valsl.
                return MainDict.Entities.OrderBy(s => s.valsl).Where(r => r.arc == false && r.nomsl == 7025).ToList();
            }
        }

        /// <summary>
        /// справочник Статусов лица состоящего на профилактич. учете
        /// </summary>
        public List<mgo_slov> SlovStatus
        {
            get
            {
                // Non-archived rows of dictionary 7035. SlovRuk uses the same dictionary to label
                // employee statuses.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7035).ToList();
            }
        }

        /// <summary>
        /// справочник Типов организаций
        /// </summary>
        public List<mgo_slov> SlovTipOrg
        {
            get
            {
                // Non-archived rows of dictionary 7027, ordered by display text.
                return MainDict.Entities.OrderBy(s => s.rdescf).Where(r => r.arc == false && r.nomsl == 7027).ToList();
            }
        }

        /// <summary>
        /// справочник Причин снятий с профилактич. учета
        /// </summary>
        public List<mgo_slov> SlovTipStop
        {
            get
            {
                // Non-archived rows of dictionary 7022, ordered by display text.
                return MainDict.Entities.OrderBy(s => s.rdescf).Where(r => r.arc == false && r.nomsl == 7022).ToList();
            }
        }

        #endregion

        #region access

        /// <summary>
        /// Признак возможности изменить инспектора
        /// </summary>
        public bool CanChangeInspector
        {
            get
            {
                // Any user may pick the inspector on a new record. On an existing record only an
                // admin may change it.
                return IsNew || ProgramContext.CurrentUser.IsAdmin;
            }
        }

        #endregion

        #region commands

        //выбрать регион - на вход регион ул
        public RelayCommand<string> SelectAdresUrRegionCommand
        {
            // The string parameter is passed to the region selection dialog. The constructor's
            // handler writes the chosen region into AdresUr through SetRegion.
            get;
            private set;
        }

        //выбрать регион - на вход регион ул
        public RelayCommand<string> SelectAdresFaktRegionCommand
        {
            // Same as SelectAdresUrRegionCommand, but the chosen region goes into AdresFakt.
            get;
            private set;
        }

        /// <summary>
        /// Запуск автозаливки улиц
        /// </summary>
        public RelayCommand<AutoCompleteArgs> StreetPatternChangedCommand
        {
            // Assigned in the constructor. It answers the auto-complete control's pattern changes
            // with matching streets.
            get;
            private set;
        }

        /// <summary>
        /// Выбор подсказки МЕСТОРП, IndexOfParentNodes = 0
        /// </summary>
        public RelayCommand<KeyEventArgs> ShowStreetHintCommand1
        {
            // Assigned in the constructor. It reacts to keys in Address 1's street field by
            // showing a hint or reloading police departments.
            get;
            private set;
        }

        /// <summary>
        /// Выбор подсказки МЕСТОРП, IndexOfParentNodes = 1
        /// </summary>
        public RelayCommand<KeyEventArgs> ShowStreetHintCommand2
        {
            // Assigned in the constructor. It is the Address 2 counterpart of
            // ShowStreetHintCommand1.
            get;
            private set;
        }

        #endregion

        #region constructor

        /// <summary>
        /// Конструктор для Организаций
        /// </summary>
        /// <param name="context">контекст БД</param>
        /// <param name="orgRepos">хранилище данных о Орг-циях</param>
        /// <param name="workRepos">доступ к запросам к св.таблице Работников</param>
        /// <param name="uvdRepos">доступ к запросам к св.таблице УВД</param>
        /// <param name="kliRepos">доступ к запросам к св.таблице Сотрудников ЧОП</param>
        /// <param name="docRepos">доступ к запросам к св.таблице Документов</param>
        /// <param name="addrRepos">доступ к запросам к св.таблице Адресов</param>
        /// <param name="regionsRepository">доступ к запросам к св.таблице Регионов</param>
        /// <param name="streetsRepository">доступ к запросам к св.таблице Улиц</param>
        public EditOrganizationsViewModel( 
            BellatorContext context,
            IOrganizationsRepository orgRepos,
            IWorkersRepository workRepos,
            IUvdRepository uvdRepos,
            IEmployeesRepository kliRepos,
            IDocumentsRepository docRepos,
            IAddressesRepository addrRepos,
            IRegionsRepository regionsRepository,
            IStreetsRepository streetsRepository)

            : base(orgRepos)
        {
            // The command lambdas below read AdresUr and AdresFakt when they execute, not when
            // they are created. They therefore act on whichever address objects SetCurrentEntity
            // loaded last.
            _context = context;
            _orgRepos = orgRepos;
            _workRepos = workRepos;
            _uvdRepos = uvdRepos;
            _kliRepos = kliRepos;
            _docRepos = docRepos;
            _addrRepos = addrRepos;
            _regionsRepository = regionsRepository;
            _streetsRepository = streetsRepository;

            SelectAdresUrRegionCommand = new RelayCommand<string>(s =>
            {
                // Waits for the region selection dialog to return. A null result leaves the
                // address unchanged, because SetRegion does nothing for null.
                var region = ((App)Application.Current).WndManager.ShowSelectRegionDialog(s);
                SetRegion(region, AdresUr);
            });

            SelectAdresFaktRegionCommand = new RelayCommand<string>(s =>
            {
                var region = ((App)Application.Current).WndManager.ShowSelectRegionDialog(s);
                SetRegion(region, AdresFakt);
            });

            StreetPatternChangedCommand = new RelayCommand<AutoCompleteArgs>(args =>
            {
                // An empty or null pattern sets CancelBinding and returns without querying, so no
                // street query runs for an empty box.
                if (string.IsNullOrEmpty(args.Pattern))
                {
                    args.CancelBinding = true;
                    return;
                }

                // Matching streets are returned through args.DataSource, and the auto-complete
                // control shows them.
                args.DataSource = _streetsRepository.GetStreets(args.Pattern);
            });

            //Ищем Орган Полиции (все Адр-е 1,2 и чонд для Доп.программы)
            ShowStreetHintCommand1 = new RelayCommand<KeyEventArgs>(args =>
            {
                // F1 opens the street hint for AdresUr. Its callback reloads PoliceDepartments
                // using the string the hint passes back. Any other key except Return, with a
                // non-blank street, reloads the departments by the typed street text. A null
                // argument behaves like F1. Return does nothing.
                if (args != null && args.Key == Key.F1)
                {
                    EditAddressesViewModel.ShowStreetHint(AdresUr, _streetsRepository, (str) => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str, ""));
                }
                else if (args != null && args.Key != Key.F1 && args.Key != Key.Return && !string.IsNullOrWhiteSpace(AdresUr.street))
                {
                    PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null, AdresUr.street);
                }
                else if (args == null)
                {
                    EditAddressesViewModel.ShowStreetHint(AdresUr, _streetsRepository, (str) => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str, ""));
                }
            });

            //Ищем Орган Полиции (для Адр-а 2)
            ShowStreetHintCommand2 = new RelayCommand<KeyEventArgs>(args =>
            {
                if (args != null && args.Key == Key.F1)
                {
                    // Mirrors ShowStreetHintCommand1 for AdresFakt. The result still goes into the
                    // single PoliceDepartments property that Address 1's search also fills.
                    EditAddressesViewModel.ShowStreetHint(AdresFakt, _streetsRepository, (str) => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str, ""));
                }
                else if (args != null && args.Key != Key.F1 && args.Key != Key.Return && !string.IsNullOrWhiteSpace(AdresFakt.street))
                {
                    PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null, AdresFakt.street);
                }
                else if (args == null)
                {
                    EditAddressesViewModel.ShowStreetHint(AdresFakt, _streetsRepository, (str) => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str, ""));
                }
            });
        }

        #endregion

        #region methods

        /// <summary>
        /// Выбор региона для 1 и 2 адресов
        /// </summary>
        /// <param name="region">Регион</param>
        /// <param name="addr">Адрес 1 или 2</param>
        private void SetRegion(mgo_region region, mgo_address addr)
        {
            // Null means no region came back, and the address keeps all its fields.
            if (region != null)
            {
                // Copies the region's code, region name, district and city. om and KodRegion are
                // cleared, so a value from the previous region cannot survive when no code match
                // is found below.
                addr.na_cd_reg = region.na_cd;
                addr.obl = region.Domain;
                addr.ron = region.Area;
                addr.gor = region.City;
                addr.om = null;
                addr.KodRegion = null;

                // KodRegion is looked up by the first nine characters of the code. For example, a
                // code Z001.Z045.Z123 gives the key Z001.Z045, and the matching row's kodregion is
                // used. A shorter code, or no matching row, leaves KodRegion null.
                if (addr.na_cd_reg.Length >= 9)
                {
                    string kodRegZ = addr.na_cd_reg.Substring(0, 9);
                    var vv = SlovRegionCode.FirstOrDefault(w => w.RegionFromAdres == kodRegZ);
                    if (vv != null)
                    {
                        addr.KodRegion = vv.kodregion;
                    }
                }

                // The department list is cleared after every region pick, so a fresh street search
                // has to fill it again.
                PoliceDepartments = null;
            }
        }

        /// <summary>
        /// Событие изменения Организации
        /// </summary>
        private void CurrentEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change on an existing organization stamps the edit date, the login
            // and the short name of the current user. New records skip this stamping.
            if (!IsNew)
            {
                CurrentEntity.DateEdit = DateTime.Now;
                CurrentEntity.LoginEdit = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
            }

            // Only on new records is namefull rebuilt from namekrat whenever namekrat changes. A
            // manually edited full name is therefore overwritten by the next short-name edit.
            if (e.PropertyName == "namekrat")
            {
                if (IsNew)
                {
                    // The replacements run in order. For example, "ООО ЧОП Альфа" first becomes
                    // "ОБЩЕСТВО С ОГРАНИЧЕННОЙ ОТВЕТСТВЕННОСТЬЮ ЧОП Альфа". " ЧОП " then expands
                    // to give "...ОТВЕТСТВЕННОСТЬЮ ЧАСТНОЕ ОХРАННОЕ ПРЕДПРИЯТИЕ Альфа". The
                    // space-prefixed forms match only inside the text or after a quote, never at
                    // the very start.
                    CurrentEntity.namefull = CurrentEntity.namekrat.Replace("ООО ", "ОБЩЕСТВО С ОГРАНИЧЕННОЙ ОТВЕТСТВЕННОСТЬЮ ").
                                                        Replace("ЧД ", "ЧАСТНЫЙ ДЕТЕКТИВ ").
                                                        Replace("ОАО ", "ОТКРЫТОЕ АКЦИОНЕРНОЕ ОБЩЕСТВО ").
                                                        Replace("ЗАО ", "ЗАКРЫТОЕ АКЦИОНЕРНОЕ ОБЩЕСТВО ").
                                                        Replace("АНО ", "АВТОНОМНАЯ НЕКОММЕРЧЕСКАЯ ОРГАНИЗАЦИЯ ").
                                                        Replace("ГОУ ", "ГОСУДАРСТВЕННОЕ ОБРАЗОВАТЕЛЬНОЕ УЧРЕЖДЕНИЕ ").
                                                        Replace("НОУ ", "НЕГОСУДАРСТВЕННОЕ ОБРАЗОВАТЕЛЬНОЕ УЧРЕЖДЕНИЕ ").
                                                        Replace(" ДПО ", " ДОПОЛНИТЕЛЬНОГО ПРОФЕССИОНАЛЬНОГО ОБРАЗОВАНИЯ ").
                                                        Replace(" \"ДПО ", " \"ДОПОЛНИТЕЛЬНОГО ПРОФЕССИОНАЛЬНОГО ОБРАЗОВАНИЯ ").
                                                        Replace(" ЧОО ", " ЧАСТНАЯ ОХРАННАЯ ОРГАНИЗАЦИЯ ").
                                                        Replace(" \"ЧОО ", " \"ЧАСТНАЯ ОХРАННАЯ ОРГАНИЗАЦИЯ ").
                                                        Replace(" ЧОП ", " ЧАСТНОЕ ОХРАННОЕ ПРЕДПРИЯТИЕ ").
                                                        Replace(" \"ЧОП ", " \"ЧАСТНОЕ ОХРАННОЕ ПРЕДПРИЯТИЕ ").
                                                        Replace(" ЧОА ", " ЧАСТНОЕ ОХРАННОЕ АГЕНТСТВО ").
                                                        Replace(" \"ЧОА ", " \"ЧАСТНОЕ ОХРАННОЕ АГЕНТСТВО ").
                                                        Replace(" ОА ", " ОХРАННОЕ АГЕНТСТВО ").
                                                        Replace(" \"ОА ", " \"ОХРАННОЕ АГЕНТСТВО ").
                                                        Replace(" ОО ", " ОХРАННАЯ ОРГАНИЗАЦИЯ ").
                                                        Replace(" \"ОО ", " \"ОХРАННАЯ ОРГАНИЗАЦИЯ ").
                                                        Replace(" ОФ ", " ОХРАННАЯ ФИРМА ").
                                                        Replace(" \"ОФ ", " \"ОХРАННАЯ ФИРМА ").
                                                        Replace(" ОА ", " ОХРАННОЕ АГЕНТСТВО ").
                                                        Replace(" \"ОА ", " \"ОХРАННОЕ АГЕНТСТВО ").
                                                        Replace(" ОП ", " ОХРАННОЕ ПРЕДПРИЯТИЕ ").
                                                        Replace(" \"ОП ", " \"ОХРАННОЕ ПРЕДПРИЯТИЕ ");
                }
            }

            // Изменен тип организации
            if (e.PropertyName == "tiporg")
            {
                // Applies only to new records. Type 1 sets licence kind 39 and hides the Lchod
                // group. Type 107 sets kind 8 and shows it. Any other type hides the licence group
                // and leaves the handler. The licence object itself is not reloaded here.
                if (IsNew)
                {
                    LicVisibility = Visibility.Visible;
                    switch (CurrentEntity.tiporg)
                    {
                        //ЧД
                        case 1:
                            LchodDoc.tipdoc = 39;
                            LchodVisibility = System.Windows.Visibility.Collapsed;
                            break;
                        //Охранная организация
                        case 107:
                            LchodDoc.tipdoc = 8;
                            LchodVisibility = System.Windows.Visibility.Visible;
                            break;
                        default:
                            LicVisibility = Visibility.Collapsed;
                            return;
                    }
                }
            }
        }

        //событие при изменении Адреса1
        private void AdresUr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Setting this flag is what lets SaveCommandMethod consider Address 1 at all. An
            // address that never raised a change is not checked or saved.
            _adresurChanged = true;

            AdresUr.DateEdit = DateTime.Now;
            AdresUr.inspector = ProgramContext.CurrentUser.login;

            // Choosing type 2 gives Address 2 type 1, and type 1 gives it type 2; both show the
            // second group. Any other value, such as 3, leaves the group collapsed. For example,
            // AdresUr.tip 2 makes AdresFakt.tip 1 and the group visible.
            if (e.PropertyName == "tip")
            {
                Address2Visibility = Visibility.Collapsed;
                if (AdresUr.tip == 2)
                {
                    AdresFakt.tip = 1;
                    Address2Visibility = Visibility.Visible;
                }
                if (AdresUr.tip == 1)
                {
                    AdresFakt.tip = 2;
                    Address2Visibility = Visibility.Visible;
                }
            }
        }

        //событие при изменении Адреса2
        private void AdresFakt_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Marks Address 2 as dirty for SaveCommandMethod and stamps the edit time and current
            // login, which are saved with it.
            _adresfaktChanged = true;

            AdresFakt.DateEdit = DateTime.Now;
            AdresFakt.inspector = ProgramContext.CurrentUser.login;
        }

        //событие при изменении ЛЧОД
        private void LchodDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Marks the licence as dirty so SaveCommandMethod checks it, and stamps the edit time
            // and current login.
            _lchodChanged = true;

            LchodDoc.DateEdit = DateTime.Now;
            LchodDoc.inspector = ProgramContext.CurrentUser.login;

            // Services 3 and 7 are checked together. They are cleared when the document kind is 8,
            // the program type is not Arm, either service is on and proruzh is false. If the reset
            // raises change notifications, the re-entered handler finds both flags false and
            // stops, so it cannot loop.
            if (e.PropertyName == "chodservice3" || e.PropertyName == "chodservice7")
            {
                if (LchodDoc.tipdoc == 8 && ProgramContext.ProgramType != ProgramTypes.Arm)
                {
                    if ((LchodDoc.chodservice3 == true || LchodDoc.chodservice7 == true) && CurrentEntity.proruzh == false)
                    {
                        LchodDoc.chodservice3 = false;
                        LchodDoc.chodservice7 = false;

                        ((App)Application.Current).WndManager.ShowInfoMessage("Для установки 3 и 7 услуги необходимо наличие оружия у предприятия.");
                    }
                }
            }
        }

        /// <summary>
        /// Установить цуррент энтити
        /// </summary>
        public override void SetCurrentEntity(List<mgo_ul> selectedKeys, object parentVm)
        {
            // The base call loads CurrentEntity from selectedKeys. Every step below reads
            // CurrentEntity, so this must come first.
            base.SetCurrentEntity(selectedKeys, parentVm);

            // Attached before the defaults below are written. Any change notifications those
            // assignments raise, such as the namekrat and tiporg defaults, reach
            // CurrentEntity_PropertyChanged.
            CurrentEntity.PropertyChanged += CurrentEntity_PropertyChanged;

            // Reset on every load, so dirty or ready state from a previously edited record cannot
            // cause its companion records to be saved with this one.
            _adresurChanged = false;
            _adresfaktChanged = false;
            _lchodChanged = false;
            _adresurOK = false;
            _adresfaktOK = false;
            _lchodOK = false;

            // An empty key list means a new organization. The same test chooses the defaults block
            // below.
            IsCreation = (selectedKeys.Count() == 0);

            // Collapsed first. GetAddrByKeyF below shows the group again when Address 1's type is
            // 1 or 2.
            Address2Visibility = Visibility.Collapsed;
            if (selectedKeys.Count() == 0)
            {
                // New records take the current UVD, the creation time, the program type and the
                // current user's short name before any mode-specific defaults.
                CurrentEntity.UidUvd = ProgramContext.CurrentUvd.UidUvd;

                DateTime dt = DateTime.Now;
                CurrentEntity.DateAdd = dt;
                CurrentEntity.ProgType = (short)ProgramContext.ProgramType;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();

                // Only in Normal mode do new records get pr_status 2, type 107, "ООО " and the
                // false flags. pr_status 2 later makes SaveCommandMethod call ChangeStatusToUsing.
                if (Mode == ModeParam.Normal)
                {
                    CurrentEntity.pr_status = 2;
                    CurrentEntity.tiporg = 107;
                    CurrentEntity.namekrat = "ООО ";
                    CurrentEntity.dateot = DateTime.Today;
                    CurrentEntity.proruzh = false;
                    CurrentEntity.pr_pultohr = false;
                    CurrentEntity.pr_oop = false;
                    CurrentEntity.pr_disl = false;
                    CurrentEntity.pr_lic = false;
                    CurrentEntity.pr_rxi = false;
                    CurrentEntity.PrGbr = false;
                    CurrentEntity.PrSpecSr = false;
                    CurrentEntity.PrNoBaseKxo = false;
                    CurrentEntity.IsUchFl = false;
                    CurrentEntity.IsUchUl = false;
                    CurrentEntity.IsRukPk = false;
                }
            }

            // Same type switch as in the tiporg handler, but here the licence is actually loaded
            // through GetDocByKey with kind 39 or 8. Other types only hide the licence group.
            LicVisibility = Visibility.Visible;
            switch (CurrentEntity.tiporg)
            {
                //ЧД
                case 1:
                    LchodDoc = GetDocByKey(CurrentEntity.UidUl, 39);
                    LchodVisibility = Visibility.Collapsed;
                    break;
                //Охранная организация
                case 107:
                    LchodDoc = GetDocByKey(CurrentEntity.UidUl, 8);
                    LchodVisibility = Visibility.Visible;
                    break;
                default:
                    LicVisibility = Visibility.Collapsed;
                    break;
            }

            // GetAddrByKeyU only returns an address with tip 1, 2 or 3, so one case of
            // GetAddrByKeyF always matches. Tip 1 pairs with a stored tip-2 address, tip 2 with
            // tip 1, and tip 3 with a fresh address that has no tip.
            AdresUr = GetAddrByKeyU(CurrentEntity.UidUl);
            AdresFakt = GetAddrByKeyF(CurrentEntity.UidUl, AdresUr.tip);

            // When either address code contains Z001.Z045, the department list is preloaded with
            // an empty street filter, so the pickers have entries before any street search.
            if ((AdresUr.na_cd_reg != null && AdresUr.na_cd_reg.Contains("Z001.Z045")) || (AdresFakt.na_cd_reg != null && AdresFakt.na_cd_reg.Contains("Z001.Z045")))
            {
                PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null, "");
            }
            
            // Handlers are attached only after the loads, so filling the form does not mark the
            // addresses or the licence as changed.
            if (AdresUr != null) AdresUr.PropertyChanged += AdresUr_PropertyChanged;
            if (AdresFakt != null) AdresFakt.PropertyChanged += AdresFakt_PropertyChanged;
            if (LchodDoc != null) LchodDoc.PropertyChanged += LchodDoc_PropertyChanged;

            // Called last, after every default and load above is in place.
            StartTrackPropertiesChanges();
        }

        //w_u_02500
        /// <summary>
        /// получить запись в зависимости от вида документа и включенности его в код организации (ЧОП)
        /// </summary>
        /// <param name="key">код оганизации</param>
        /// <param name="docType">вид документа</param>
        protected mgo_doc GetDocByKey(System.Guid key, int docType)
        {
            // Takes the newest document by datedoc among this organization's documents of the
            // given kind with doc_status 1. If there is none, it takes the newest of any status.
            var doc = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == key && d.doc_status == 1 && d.tipdoc == docType);

            if (doc == null)
            {
                doc = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(d => d.ParentUid == key && d.tipdoc == docType);
                if (doc == null)
                {
                    // The fallback is a new, unsaved document with status 1, task 1 and all eight
                    // service flags false. Its ParentUid is left unset until SaveCommandMethod
                    // assigns the organization key.
                    doc = new mgo_doc();
                    doc.DateAdd = DateTime.Now;
                    doc.ProgType = (short)ProgramContext.ProgramType;
                    doc.tipdoc = (short)docType;
                    doc.pr_task = 1;
                    doc.doc_status = 1; //w_u_00350
                    doc.chodservice1 = false;
                    doc.chodservice2 = false;
                    doc.chodservice3 = false;
                    doc.chodservice4 = false;
                    doc.chodservice5 = false;
                    doc.chodservice6 = false;
                    doc.chodservice7 = false;
                    doc.chodservice8 = false;
                }
            }
            return doc;
        }

        //w_u_02600
        /// <summary>
        /// получить нужную запись об адресе в зависимости включенности адреса в код организации (ЧОП)
        /// </summary>
        /// <param name="key">код оганизации</param>
        protected mgo_address GetAddrByKeyU(System.Guid key)
        {
            // Prefers the newest active (pr_status 1) address of type 1 or 3 by dateot. Otherwise
            // it takes the newest active type-2 address. Otherwise it builds a new type-3 address
            // dated today.
            var addr = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == key && d.pr_status == 1 && (d.tip == 1 || d.tip == 3));

            if (addr == null)
            {
                addr = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == key && d.pr_status == 1 && d.tip == 2);

                if (addr == null)
                {
                    addr = new mgo_address();
                    addr.DateAdd = DateTime.Now;
                    addr.dateot = DateTime.Today;
                    addr.tip = 3;
                    addr.pr_status = 1;
                    addr.ProgType = (short)ProgramContext.ProgramType;
                }
            }
            return addr;
        }

        //w_u_02600
        /// <summary>
        /// получить нужную запись об адресе в зависимости включенности адреса в код организации (ЧОП)
        /// </summary>
        /// <param name="key">код оганизации</param>
        /// <param name="adrType">тип адреса</param>
        protected mgo_address GetAddrByKeyF(System.Guid key, int adrType)
        {
            mgo_address f = null;
            // Loads the counterpart of Address 1's type: type 1 finds or creates a type-2 address,
            // and type 2 finds or creates a type-1 address, both showing the second group. Type 3
            // always creates a new address without a tip and hides the group. Any other value
            // returns null and leaves Address2Visibility as it was.
            switch (adrType)
            {
                case 1:
                    f = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == key && d.pr_status == 1 && d.tip == 2);
                    if (f == null)
                    {
                        f = new mgo_address { DateAdd = DateTime.Now, dateot = DateTime.Today, tip = 2, pr_status = 1, ProgType = (short)ProgramContext.ProgramType };
                    }

                    Address2Visibility = Visibility.Visible;
                    break;
                case 2:
                    f = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == key && d.pr_status == 1 && d.tip == 1);
                    if (f == null)
                    {
                        f = new mgo_address { DateAdd = DateTime.Now, dateot = DateTime.Today, tip = 1, pr_status = 1, ProgType = (short)ProgramContext.ProgramType };
                    }
                    Address2Visibility = Visibility.Visible;
                    break;
                case 3:
                    if (f == null)
                    {
                        f = new mgo_address { DateAdd = DateTime.Now, dateot = DateTime.Today, pr_status = 1, ProgType = (short)ProgramContext.ProgramType };
                    }
                    Address2Visibility = Visibility.Collapsed;
                    break;
            }
            return f;
        }

        /// <summary>
        /// Действие, выполняемое перед сохранением записи (валидация)
        /// </summary>
        protected override bool CanExecuteSaveCommandMethod()
        {
            // Saving is allowed only when the base allows it. Multiple edit needs at least one
            // changed property.
            bool res = base.CanExecuteSaveCommandMethod();
            if (res)
            {
                if (IsMultipleEdit)
                {
                    return ChangedProperties.Count > 0;
                }
                else
                {
                    // Single edit needs the inspector, the short name and the full name. Outside
                    // the police department program it also needs the OGRN, INN and LicNumErul. A
                    // null or empty string in any of them blocks saving.
                    if (IsPoliceDepartmentProgram)
                    {
                        return !string.IsNullOrEmpty(CurrentEntity.inspector) && !string.IsNullOrEmpty(CurrentEntity.namekrat) && !string.IsNullOrEmpty(CurrentEntity.namefull);
                    }
                    else
                    {
                        return !string.IsNullOrEmpty(CurrentEntity.inspector) && !string.IsNullOrEmpty(CurrentEntity.namekrat) && !string.IsNullOrEmpty(CurrentEntity.namefull) && !string.IsNullOrEmpty(CurrentEntity.ogrn) && !string.IsNullOrEmpty(CurrentEntity.inn) && !string.IsNullOrEmpty(CurrentEntity.LicNumErul);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Действие, выполняемое при сохранении записи
        /// </summary>
        protected override void SaveCommandMethod()
        {
            // Multiple edit delegates to UpdateMultipleEntities. This branch does not run the
            // validations below or base.SaveCommandMethod.
            if (IsMultipleEdit)
            {
                UpdateMultipleEntities();
            }
            else
            {
                // Проверка Дат, ЛЧОД, местоРП на Адресе 1,2
                DateTime dateNow = DateTime.Today;
                // A delo_date later than today aborts the save with a warning. Otherwise delo_date
                // is copied into dateot, even when it is null.
                if (CurrentEntity.delo_date != null && CurrentEntity.delo_date > dateNow)
                {
                    ((App)Application.Current).WndManager.ShowWarningMessage("\"Дело дата\" не может быть больше текущей.");
                    return;
                }
                CurrentEntity.dateot = CurrentEntity.delo_date;

                // This check runs after dateot has already been copied. If it aborts, the
                // in-memory entity keeps the new dateot.
                if (CurrentEntity.ogrn_date != null && CurrentEntity.ogrn_date > dateNow)
                {
                    ((App)Application.Current).WndManager.ShowWarningMessage("\"Дата ОГРН\" не может быть больше текущей.");
                    return;
                }

                //Адрес 1
                if (_adresurChanged)
                {
                    // Address 1 is checked only when it changed and either the region code or the
                    // region name is filled; then both must be filled. If both are blank, the
                    // address is skipped silently and not saved, for example when only a street
                    // was typed.
                    if (!String.IsNullOrWhiteSpace(AdresUr.na_cd_reg) || !String.IsNullOrWhiteSpace(AdresUr.obl))
                    {
                        if (string.IsNullOrWhiteSpace(AdresUr.na_cd_reg))
                        {
                            ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Регион в Адресе 1.");
                            return;
                        }

                        if (string.IsNullOrWhiteSpace(AdresUr.obl))
                        {
                            ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Область в Адресе 1.");
                            return;
                        }
                        _adresurOK = true;
                    }
                }
                if (_adresfaktChanged)
                {
                    // Same rule for Address 2. A changed address with a blank region code and a
                    // blank region name is neither checked nor saved.
                    if (!String.IsNullOrWhiteSpace(AdresFakt.na_cd_reg) || !String.IsNullOrWhiteSpace(AdresFakt.obl))
                    {
                        if (string.IsNullOrWhiteSpace(AdresFakt.na_cd_reg))
                        {
                            ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Регион в Адресе 2.");
                            return;
                        }

                        if (string.IsNullOrWhiteSpace(AdresFakt.obl))
                        {
                            ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Область в Адресе 2.");
                            return;
                        }
                        _adresfaktOK = true;
                    }
                }

                //Лицензия охранника
                if (_lchodChanged)
                {
                    // Filling any of number, issue date, term or issuer makes all four required.
                    // The dates are tested through ToString(), which is empty for a null
                    // Nullable<DateTime>, so an unset nullable date counts as blank.
                    if (!string.IsNullOrWhiteSpace(LchodDoc.nomdocstr) || !string.IsNullOrWhiteSpace(LchodDoc.datedoc.ToString()) || !string.IsNullOrWhiteSpace(LchodDoc.datedo.ToString()) || !string.IsNullOrWhiteSpace(LchodDoc.vidana))
                    {
                        if (string.IsNullOrWhiteSpace(LchodDoc.nomdocstr))
                        {
                            ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Номер лицензии.");
                            return;
                        }

                        if (string.IsNullOrWhiteSpace(LchodDoc.datedoc.ToString()))
                        {
                            ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата лицензии.");
                            return;
                        }

                        if (string.IsNullOrWhiteSpace(LchodDoc.datedo.ToString()))
                        {
                            ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Срок лицензии.");
                            return;
                        }

                        if (string.IsNullOrWhiteSpace(LchodDoc.vidana))
                        {
                            ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Кем выдана лицензия.");
                            return;
                        }
                        _lchodOK = true;
                    }
                }

                // The organization is written and read back first, so the key used as ParentUid
                // below comes from the stored record. The companion records are written only after
                // it.
                Repository.AddOrUpdateEntity(CurrentEntity);
                CurrentEntity = Repository.GetEntityByEntity(CurrentEntity);
                
                //Если готов- Сохранение
                // не создавать запись, если она пустая (изменяется регион, город и район без улицы)
                if (_adresurOK)
                {
                    // Links Address 1 to the organization and rebuilds addr_full from the address
                    // parts on every save, so the stored full string follows the edited fields.
                    AdresUr.ParentUid = CurrentEntity.UidUl;
                    AdresUr.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(CurrentEntity);
                    string adresStr = AddressesFacade.GetFullAddrStr(AdresUr);
                    AdresUr.addr_full = adresStr;
                    _addrRepos.AddOrUpdateEntity(AdresUr);
                }
                if (_adresfaktOK)
                {
                    // Same linking and full-string rebuild for Address 2, saved through the same
                    // address repository.
                    AdresFakt.ParentUid = CurrentEntity.UidUl;
                    AdresFakt.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(CurrentEntity);
                    string adresStr = AddressesFacade.GetFullAddrStr(AdresFakt);
                    AdresFakt.addr_full = adresStr;
                    _addrRepos.AddOrUpdateEntity(AdresFakt);
                }
                if (_lchodOK)
                {
                    // The licence gets the organization key and parent type before it is stored. A
                    // new document from GetDocByKey is saved here for the first time.
                    LchodDoc.ParentUid = CurrentEntity.UidUl;
                    LchodDoc.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(CurrentEntity);
                    _docRepos.AddOrUpdateEntity(LchodDoc);
                }

                // Status 2 runs ChangeStatusToUsing for this single organization, wrapped in a
                // one-item collection.
                if (CurrentEntity.pr_status == 2)
                {
                    ChangeStatusToUsing(new ObservableCollection<mgo_ul> { CurrentEntity });
                }

                // The facade is resolved from the injection kernel at save time. RecalcWithGunFlag
                // receives a one-element list holding the saved organization, and null as its
                // second argument.
                var orgFacade = InjectionKernelHelper.Get<OrganizationsFacade>();
                var recalcingOrgs = new List<mgo_ul> { CurrentEntity };
                orgFacade.RecalcWithGunFlag(recalcingOrgs, null);

                // The base save runs last, after the organization, its addresses and its licence
                // have been written.
                base.SaveCommandMethod();
            }
        }
        
        #endregion
    }
}
