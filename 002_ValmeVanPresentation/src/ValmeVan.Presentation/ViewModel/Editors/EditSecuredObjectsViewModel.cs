/*
 * Edits one mgo_ohrobj record together with the records attached to it: two mgo_doc documents of
 * types 22 and 21, an mgo_dk record linked to the type 21 document, and a type 7 mgo_address.
 * SetCurrentEntity either builds new child records for a new object or loads the latest stored
 * ones by the object's UidOhrobj. It then subscribes PropertyChanged handlers that stamp edit data
 * and set a changed flag per child. SaveCommandMethod checks each changed child, sets an OK flag
 * for each child that passes, and stores the object before only those children, copying UidOhrobj
 * into each as ParentUid. The lookup lists and address commands read the injected repositories and
 * the shared dictionary on demand.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using Gui.Controls.AutoComplete;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Utils;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    public class EditSecuredObjectsViewModel : EditorBaseViewModel<mgo_ohrobj>
    {
        /// <summary>
        /// Shared data context, used here only to read the region-code dictionary behind
        /// SlovRegionCode.
        /// </summary>
        private BellatorContext _context;
        private ISecuredObjectsTipRepository _soTypeRepository;
        private IDocumentsRepository _docRepos;
        private IDkDocumentsRepository _dkRepos;
        private IAddressesRepository _addrRepos;
        private IRegionsRepository _regionsRepository;
        private IStreetsRepository _streetsRepository;
        private ITipOrgRepository _tiporgRepos;
        private IEmployeesRepository _kliRepos;
        private ISecuredObjectsRepository _securedObjectsRepos;

        /// <summary>
        /// Exposes the repository query itself, so the view enumerates it against the current
        /// repository state rather than against a snapshot.
        /// </summary>
        public IQueryable<mgo_region> AllRegions { get { return _regionsRepository.Entities; } }

        public List<mgo_slovkodregion> SlovRegionCode
        {
            // Queried afresh on every read; entries with kodregion "00" are left out, so SetRegion
            // can never assign that code.
            get { return _context.mgo_slovkodregion.Where(w => w.kodregion != "00").ToList(); }
        }

        public bool IsPoliceDepartmentProgram
        {
            get { return ProgramContext.ProgramType == ProgramTypes.PoliceDepartment; }
        }

        #region Словарь Статусов

        public List<mgo_slov> SlovStatus
        {
            // Each of these dictionary getters filters MainDict by one nomsl group and drops
            // archived entries (arc true), building a new list on every read.
            get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7035).ToList(); }
        }

        #endregion

        #region Словарь режимов работы

        public List<mgo_slov> SlovRejim
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7012).ToList();
            }
        }

        #endregion

        #region Словарь видов стоп сигнала

        public List<mgo_slov> SlovTipStop
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7026).ToList();
            }
        }

        #endregion

        #region Словарь типов объектов

        /// <summary>
        /// Adapts secured-object types into the generic mgo_slov shape: icode becomes rdesc (the
        /// stored value) and namekrat becomes rdescf (the shown text). The list is rebuilt from the
        /// repository on each read.
        /// </summary>
        public List<mgo_slov> SlovOhrObjTip
        {
            get
            {
                var res = new List<mgo_slov>();
                foreach (var sot in _soTypeRepository.Entities)
                {
                    res.Add(new mgo_slov()
                    {
                        rdesc = sot.icode,
                        rdescf = sot.namekrat,
                    });
                }
                return res;
            }
        }

        #endregion

        #region Словарь сотрудников

        public List<mgo_slov> SlovKli
        {
            get
            {
                // With no current organization the key stays Guid.Empty, so the filter below
                // matches only employees whose UidUl equals that value.
                var keyOrg = Guid.Empty;
                mgo_ul org = ((App)Application.Current).CurrentOrganization;
                if (org!=null)
                    keyOrg = org.UidUl;
                var res = new List<mgo_slov>();
                // Only employees of the current organization with pr_status 1 or 2 are offered,
                // ordered by f; rdesc carries UidKli as a string and rdescf the formatted name.
                foreach (var ki in this._kliRepos.Entities.Where(k => k.UidUl == keyOrg && (k.pr_status == 1 || k.pr_status == 2)).OrderBy(k => k.f))
                {
                    res.Add(new mgo_slov()
                                {
                                    rdesc = ki.UidKli.ToString(),
                                    rdescf = ki.GetFIO()
                                });
                }
                return res;
            }
        }
        #endregion

        public const string IsCreationPropertyName = "IsCreation";
        /// <summary>
        /// True while the object being edited has no stored counterpart; SetCurrentEntity sets it
        /// from the selection count, and SaveCommandMethod uses it to decide whether to run the
        /// duplicate ObjNumber check.
        /// </summary>
        private bool _isCreation = true;
        public bool IsCreation
        {
            get { return _isCreation; }
            set
            {
                if (_isCreation == value)
                {
                    return;
                }

                var oldValue = _isCreation;
                _isCreation = value;
                RaisePropertyChanged(IsCreationPropertyName);
            }
        }

        public const string DogOhrDocPropertyName = "DogOhrDoc";
        /// <summary>
        /// The document properties start as empty objects so bindings have a target before
        /// SetCurrentEntity replaces them with built or loaded instances.
        /// </summary>
        private mgo_doc _dogohrDoc = new mgo_doc();
        public mgo_doc DogOhrDoc
        {
            get { return _dogohrDoc; }
            set
            {
                if (_dogohrDoc == value)
                    return;
                var oldValue = _dogohrDoc;
                _dogohrDoc = value;
                RaisePropertyChanged(DogOhrDocPropertyName);
            }
        }

        public const string StarshiyDocPropertyName = "StarshiyDoc";
        private mgo_doc _starshiyDoc = new mgo_doc();
        public mgo_doc StarshiyDoc
        {
            get { return _starshiyDoc; }
            set
            {
                if (_starshiyDoc == value)
                    return;
                var oldValue = _starshiyDoc;
                _starshiyDoc = value;
                RaisePropertyChanged(StarshiyDocPropertyName);
            }
        }

        public const string DkDocumentsPrikazPropertyName = "DkDocumentsPrikaz";
        private mgo_dk _dkDoc = new mgo_dk();
        public mgo_dk DkDocumentsPrikaz
        {
            get { return _dkDoc; }
            set
            {
                if (_dkDoc == value)
                    return;
                var oldValue = _dkDoc;
                _dkDoc = value;
                RaisePropertyChanged(DkDocumentsPrikazPropertyName);
            }
        }

        public const string AdresOhrPropertyName = "AdresOhr";
        /// <summary>
        /// Address of the object (tip 7). Its PropertyChanged handler is attached in
        /// SetCurrentEntity, which is why replacing the instance elsewhere would stop change
        /// tracking for it.
        /// </summary>
        private mgo_address _adresOhr = new mgo_address();
        public mgo_address AdresOhr
        {
            get { return _adresOhr; }
            set
            {
                if (_adresOhr == value)
                    return;
                var oldValue = _adresOhr;
                _adresOhr = value;
                RaisePropertyChanged(AdresOhrPropertyName);
            }
        }

        public const string IsCreationAdresOhrPropertyName = "IsCreationAdresOhr";
        private bool _isCreationAdresOhr = true;
        public bool IsCreationAdresOhr
        {
            get { return _isCreationAdresOhr; }
            set
            {
                if (_isCreationAdresOhr == value)
                {
                    return;
                }

                var oldValue = _isCreationAdresOhr;
                _isCreationAdresOhr = value;
                RaisePropertyChanged(IsCreationAdresOhrPropertyName);
            }
        }

        public RelayCommand<string> SelectAdresOhrRegionCommand { get; private set; }
        
        public RelayCommand<AutoCompleteArgs> StreetPatternChangedCommand { get; private set; }


        public RelayCommand<System.Windows.Input.KeyEventArgs> ShowStreetHintCommand { get; private set; }  

        public const string PoliceDepartmentsPropertyName = "PoliceDepartments";
        /// <summary>
        /// Filled from the streets repository by street, either from the hint dialog, from typing
        /// in the street field, or when an existing address is loaded; SetRegion clears it to null.
        /// </summary>
        private List<mgo_slstrmom> _policeDepartments = new List<mgo_slstrmom>();
        public List<mgo_slstrmom> PoliceDepartments
        {
            get
            {
                return _policeDepartments;
            }
            set
            {
                if (_policeDepartments == value)
                    return;
                var oldValue = _policeDepartments;
                _policeDepartments = value;
                RaisePropertyChanged(PoliceDepartmentsPropertyName);
            }
        }

        public const string SelectedPoliceDeptPropertyName = "SelectedPoliceDept";
        private mgo_slstrmom _selectedPoliceDept;
        public mgo_slstrmom SelectedPoliceDept
        {
            get
            {
                return _selectedPoliceDept;
            }
            set
            {
                if (_selectedPoliceDept == value)
                    return;
                var oldValue = _selectedPoliceDept;
                _selectedPoliceDept = value;
                // A department counts as chosen only when it has a DepName and a non-blank
                // FullName; then the address takes its region code from DepName, gets fixed obl
                // and KodRegion values, and has ron and gor cleared.
                if (_selectedPoliceDept != null && _selectedPoliceDept.DepName != null && !string.IsNullOrWhiteSpace(_selectedPoliceDept.FullName))
                {
                    AdresOhr.na_cd_reg = _selectedPoliceDept.DepName.na_cd_reg;

                    AdresOhr.obl = "Г. МОСКВА";
                    AdresOhr.KodRegion = "77";
                    AdresOhr.ron = "";
                    AdresOhr.gor = "";
                }
                else
                {
                    // Otherwise a region code that contains "Z001.Z045" and is longer than 9
                    // characters is cut to its first 9 characters, e.g. "Z001.Z045.X1" becomes
                    // "Z001.Z045".
                    if (AdresOhr.na_cd_reg != null && AdresOhr.na_cd_reg.Contains("Z001.Z045") && AdresOhr.na_cd_reg.Length > 9)
                        AdresOhr.na_cd_reg = AdresOhr.na_cd_reg.Substring(0, 9);
                }

                RaisePropertyChanged(SelectedPoliceDeptPropertyName);
            }
        }
        
        public RelayCommand<string> SelectSecuredObjTypeCommand { get; private set; }

        public EditSecuredObjectsViewModel(
            BellatorContext context,
            ISecuredObjectsRepository repository,
            ISecuredObjectsTipRepository soTypeRepository,
            IDocumentsRepository docRepos,
            IAddressesRepository addrRepos,
            IDkDocumentsRepository dkRepos,
            IEmployeesRepository kliRepos,
            IRegionsRepository regionsRepository,
            IStreetsRepository streetsRepository,
            ITipOrgRepository tiporgRepos)
            : base(repository)
        {
            _context = context;
            _securedObjectsRepos = repository;
            _soTypeRepository = soTypeRepository;
            _docRepos = docRepos;
            _dkRepos = dkRepos;
            _kliRepos = kliRepos;
            _addrRepos = addrRepos;
            _regionsRepository = regionsRepository;
            _streetsRepository = streetsRepository;
            _tiporgRepos = tiporgRepos;

            // Opens the type selection dialog with the current code; a cancelled dialog (null
            // result) leaves na_cd_tip_oh unchanged.
            SelectSecuredObjTypeCommand = new RelayCommand<string>((string s) =>
                                                                        {
                                                                            var tipoh =
                                                                                ((App) Application.Current)
                                                                                    .WndManager.
                                                                                    ShowSelectSecuredObjTypeDialog(s);
                                                                            if (tipoh != null)
                                                                            {
                                                                                s = "";
                                                                                CurrentEntity.na_cd_tip_oh = tipoh.icode;
                                                                            }
                                                                        });

            // SetRegion ignores a null result, so cancelling the region dialog keeps the current
            // address fields.
            SelectAdresOhrRegionCommand = new RelayCommand<string>((string s) =>
                                                                       {
                                                                           var region =
                                                                               ((App)Application.Current).WndManager.
                                                                                   ShowSelectRegionDialog(s);
                                                                           SetRegion(region, AdresOhr);
                                                                          
                                                                       });

            StreetPatternChangedCommand =
                new RelayCommand<AutoCompleteArgs>(
                    (AutoCompleteArgs args) =>
                        {
                            // An empty pattern cancels the auto-complete binding instead of
                            // querying every street.
                            if (string.IsNullOrEmpty(args.Pattern))
                            {
                                args.CancelBinding = true;
                                return;
                            }
                            args.DataSource = _streetsRepository.GetStreets(args.Pattern);
                        });

            ShowStreetHintCommand = new RelayCommand<System.Windows.Input.KeyEventArgs>(args =>
            {
                // F1 opens the street hint dialog; its callback reloads the police departments for
                // the street picked there.
                if (args != null && args.Key == System.Windows.Input.Key.F1)
                {
                    EditAddressesViewModel.ShowStreetHint(AdresOhr, _streetsRepository, str => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str, ""));
                }
                else if (args != null && args.Key != System.Windows.Input.Key.F1 && args.Key != System.Windows.Input.Key.Return)
                {
                    // Any other key except Return reloads the departments by the typed street
                    // text, but only when that text is not blank; Return does nothing.
                    if (!string.IsNullOrWhiteSpace(AdresOhr.street))
                        PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null, AdresOhr.street);
                }
                else if (args == null)
                {
                    // A call without key arguments behaves like F1 and opens the hint dialog.
                    EditAddressesViewModel.ShowStreetHint(AdresOhr, _streetsRepository, str => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str, ""));
                }
            });
        }

        private void SetRegion(mgo_region region, mgo_address addr)
        {
            // A null region changes nothing. Otherwise the address takes the region's code and
            // names, om is cleared, and KodRegion is cleared until the lookup below can set it.
            if (region != null)
            {
                addr.na_cd_reg = region.na_cd;
                addr.obl = region.Domain;
                addr.ron = region.Area;
                addr.gor = region.City;
                addr.om = null;
                addr.KodRegion = null;
                // Only codes of at least 9 characters get a KodRegion: the first 9 characters are
                // matched against RegionFromAdres, e.g. a code "AAAA.BBBB.CC" is looked up as
                // "AAAA.BBBB". With no match, KodRegion stays null.
                if (addr.na_cd_reg.Length >= 9)
                {
                    var kodRegZ = addr.na_cd_reg.Substring(0, 9);
                    var regionCode = SlovRegionCode.FirstOrDefault(w => w.RegionFromAdres == kodRegZ);
                    addr.KodRegion = regionCode != null ? regionCode.kodregion : null;
                }

                // Departments found for the previous street no longer apply once the region
                // changes, so the list is dropped.
                PoliceDepartments = null;
            }
        }

        private void CurrentEntity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Edit stamps apply only to stored objects; a new object carries its DateAdd and
            // creator data set in SetCurrentEntity instead.
            if (!IsNew)
            {
                CurrentEntity.DateEdit = System.DateTime.Now;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
            }
        }

        /// <summary>
        /// Each changed flag is set by its child's PropertyChanged handler and reset in
        /// SetCurrentEntity; SaveCommandMethod validates a child only when its flag is set.
        /// </summary>
        private bool _dogohrChanged = false;
        private void DogOhrDoc_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _dogohrChanged = true;
            DogOhrDoc.DateEdit = System.DateTime.Now;
            DogOhrDoc.inspector = ProgramContext.CurrentUser.login;
        }

        private bool _starshiyChanged = false;
        private void StarshiyDoc_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _starshiyChanged = true;
            StarshiyDoc.DateEdit = System.DateTime.Now;
            StarshiyDoc.inspector = ProgramContext.CurrentUser.login;
        }

        private bool _dkChanged = false;
        private void DkDocumentsPrikaz_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change to the dk record also marks StarshiyDoc changed and stamps it, because the
            // dk record is stored only through the StarshiyDoc branch of SaveCommandMethod, which
            // sets its uidoc.
            _dkChanged = true; _starshiyChanged = true;
            StarshiyDoc.DateEdit = System.DateTime.Now;
            StarshiyDoc.inspector = ProgramContext.CurrentUser.login;
            
        }


        private bool _adresohrChanged = false;
        private void AdresOhr_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _adresohrChanged = true;
            AdresOhr.DateEdit = System.DateTime.Now;
            AdresOhr.inspector = ProgramContext.CurrentUser.login;

            // Only these address parts feed the composed full address; any other property change
            // just stamps edit data.
            var propsForRecalc = new List<string>() { "post_index", "obl", "ron", "gor", "street", "bld", "korp", "stroen", "vlad", "mkrn", "flat" };
            // Writing addr_full in ReacalcFullAddress raises this handler again, and the name
            // check keeps that nested call from recalculating.
            if (e.PropertyName != "addr_full" && propsForRecalc.Contains(e.PropertyName))
                ReacalcFullAddress();
        }

        /// <summary>
        /// OK flags record which children passed validation in the current save, and only those
        /// children are written to their repositories.
        /// </summary>
        private bool _dogohrOK;
        private bool _starshiyOK;
        private bool _adresohrOK;
        private bool _dkOK;

        private void ReacalcFullAddress()
        {
            // The full address string is composed by AddressesFacade from the current parts of
            // AdresOhr and written back into addr_full.
            var strAddr = AddressesFacade.GetFullAddrStr(AdresOhr);
            AdresOhr.addr_full = strAddr;
        }

        protected mgo_doc GetDocByKey(Guid key, int docType)
        {
            // Picks the newest document of the given type for the parent, ordered by datedoc then
            // osn_datedoc, preferring those with doc_status 1.
            mgo_doc res = _docRepos.Entities.OrderByDescending(d => new { d.datedoc, d.osn_datedoc })
                .FirstOrDefault(d => d.ParentUid == key && d.doc_status == 1 && d.tipdoc == docType);

            if (res == null)
            {
                // Without an active match, the newest document of that type with any status is
                // used.
                res = _docRepos.Entities.OrderByDescending(d => new { d.datedoc, d.osn_datedoc })
                    .FirstOrDefault(d => d.ParentUid == key && d.tipdoc == docType);
                if (res == null)
                {
                    // With no stored document at all, an unsaved one is built with the given type
                    // and status 1, so the form always has an instance to bind.
                    res = new mgo_doc
                              {
                                  DateAdd = System.DateTime.Now,
                                  tipdoc = (short)docType,
                                  pr_task = 1,
                                  doc_status = 1,
                                  ProgType = (short)ProgramContext.ProgramType
                              };
                }
            }

            return res;
        }

        protected mgo_dk GetDkByKey(Guid key)
        {
            // Returns the dk record linked to the given document uid, or a new empty one, so the
            // caller never gets null.
            mgo_dk res = _dkRepos.Entities.FirstOrDefault(d => d.uidoc == key);
            if (res == null)
            {
                res = new mgo_dk();
            }

            return res;
        }
    
        protected mgo_address GetAddrByKey(Guid key, int addrtype)
        {
            // Same preference as GetDocByKey for addresses: newest by dateot with pr_status 1
            // first, then any status, then a new unsaved address of the given type.
            mgo_address res = _addrRepos.Entities.OrderByDescending(a => a.dateot)
                .FirstOrDefault(d => d.ParentUid == key && d.pr_status == 1 && d.tip == addrtype);

            if (res == null)
            {
                res = _addrRepos.Entities.OrderByDescending(a => a.dateot)
                    .FirstOrDefault(d => d.ParentUid == key && d.tip == addrtype);
                if (res == null)
                {
                    res = new mgo_address
                    {
                        DateAdd = System.DateTime.Now,
                        dateot = System.DateTime.Today,
                        tip = (short)addrtype,
                        pr_status = 1,
                        ProgType = (short)ProgramContext.ProgramType
                    };
                }
            }

            return res;
        }


        protected override bool CanExecuteSaveCommandMethod()
        {
            // The base checks run first; a false result from them always disables saving.
            if (!base.CanExecuteSaveCommandMethod())
                return false;

            // In multiple edit only the tracked changed properties are applied, so saving is
            // enabled once at least one has changed.
            if (IsMultipleEdit)
                return ChangedProperties.Count > 0;

            // A single object needs a type code, a name, a non-empty dateot string and oruzh, plus
            // either pr_pultohr set or staff counts. For example, with pr_pultohr false, kolpostd
            // 1 and guard_night 2 saving is allowed, while kolpostd 1 with all three guard counts
            // at 0 is not.
            return !string.IsNullOrEmpty(CurrentEntity.na_cd_tip_oh) 
                && !string.IsNullOrEmpty(CurrentEntity.nameobj) 
                && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString()) 
                && !string.IsNullOrEmpty(CurrentEntity.oruzh) 
                && (CurrentEntity.pr_pultohr == true || 
                    ((CurrentEntity.kolpost24 > 0 || CurrentEntity.kolpostd > 0 || CurrentEntity.kolpostn > 0) && 
                    (CurrentEntity.guard_day > 0 || CurrentEntity.guard_night > 0 || CurrentEntity.guard_sunday > 0)));
        }

        public override void SetCurrentEntity(List<mgo_ohrobj> selectedKeys, object parentVm)
        {
            // The base call sets CurrentEntity from the selection, so the handlers and flags below
            // act on the entity that is about to be edited.
            base.SetCurrentEntity(selectedKeys, parentVm);

            CurrentEntity.PropertyChanged += CurrentEntity_PropertyChanged;
            // All changed and OK flags are cleared so nothing from a previous edit session is
            // saved with this one.
            _dogohrChanged = false;
            _starshiyChanged = false; _dkChanged = false;
            _adresohrChanged = false;
            _dogohrOK = false; _starshiyOK = false; _dkOK = false; _adresohrOK = false;
            
            // An empty selection means a new object is being created.
            IsCreation = selectedKeys.Count == 0;
            IsCreationAdresOhr = true;
            if (selectedKeys.Count == 0)
            {
                var dt = System.DateTime.Now;
                CurrentEntity.DateAdd = dt;
                CurrentEntity.ProgType = (short)ProgramContext.ProgramType;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
                CurrentEntity.pr_status = 2;

                // Default field values are applied only in Creation mode; other modes with an
                // empty selection get just the creation stamps and pr_status 2.
                if (Mode == SelectEntityWindowModes.Creation)
                {
                    #region Значения по умолчанию для нового объекта
                    if (ViewModelLocator.OrganizationsStatic.SelectedEntity != null)
                        CurrentEntity.UidUl = ViewModelLocator.OrganizationsStatic.SelectedEntity.UidUl;

                    CurrentEntity.oruzh = "4";
                    CurrentEntity.pr_use = 1;
                    CurrentEntity.pr_knopka = false;
                    CurrentEntity.pr_pultohr = false;
                    CurrentEntity.pr_video = false;
                    CurrentEntity.pr_finans = "0";
                    CurrentEntity.IsOruzh = false;
                    CurrentEntity.IsSpec = false;
                    CurrentEntity.PrShlem = false;
                    CurrentEntity.PrJilet = false;
                    CurrentEntity.PrNaruch = false;
                    CurrentEntity.PrPalka = false;

                    // In the police department program a new object gets its next number from
                    // SecuredObjectsFacade; SaveCommandMethod still checks it for duplicates
                    // before storing.
                    if (IsPoliceDepartmentProgram)
                    {
                        SecuredObjectsFacade _securedObjectsFacade = InjectionKernelHelper.Get<SecuredObjectsFacade>();
                        CurrentEntity.ObjNumber = (long)_securedObjectsFacade.GetNewObjNumber();
                    }
                    #endregion
                }

                // For a new object the children are built here and get no ParentUid until
                // SaveCommandMethod assigns it after the object is stored.
                DogOhrDoc = new mgo_doc
                {
                    DateAdd = dt,
                    tipdoc = 22,
                    doc_status = 1,
                    pr_task = 1,
                    ProgType = (short)ProgramContext.ProgramType
                };

                StarshiyDoc = new mgo_doc
                {
                    DateAdd = dt,
                    tipdoc = 21,
                    doc_status = 1,
                    pr_task = 1,
                    ProgType = (short)ProgramContext.ProgramType
                };
                DkDocumentsPrikaz = new mgo_dk();

                AdresOhr = new mgo_address
                {
                    DateAdd = dt,
                    dateot = dt,
                    tip = 7,
                    pr_status = 1,
                    ProgType = (short)ProgramContext.ProgramType
                };
            }
            else
            {
                // The dk record is looked up by the uidoc of the loaded type 21 document, so it
                // must be loaded after StarshiyDoc.
                DogOhrDoc = GetDocByKey(CurrentEntity.UidOhrobj, 22);
                StarshiyDoc = GetDocByKey(CurrentEntity.UidOhrobj, 21);
                DkDocumentsPrikaz = GetDkByKey(StarshiyDoc.uidoc);
                AdresOhr = GetAddrByKey(CurrentEntity.UidOhrobj, 7);
                // An address with an empty ParentUid is not yet attached to this object, and
                // IsCreationAdresOhr, already set true above, stays true.
                if (AdresOhr.ParentUid == Guid.Empty)
                {
                    IsCreationAdresOhr = true;
                }
                else
                {
                    // For a stored address whose region code contains "Z001.Z045", the department
                    // list is loaded by street text so the department selector is filled on open.
                    if (AdresOhr.na_cd_reg != null && AdresOhr.na_cd_reg.Contains("Z001.Z045"))
                        PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet((mgo_streets)null, AdresOhr.street);
                }
            }

            // Handlers are attached only after all children are assigned, so building or loading
            // them does not mark them as changed.
            if (DogOhrDoc != null)
                DogOhrDoc.PropertyChanged += DogOhrDoc_PropertyChanged;
            if (StarshiyDoc != null)
                StarshiyDoc.PropertyChanged += StarshiyDoc_PropertyChanged;
            if (DkDocumentsPrikaz != null)
                DkDocumentsPrikaz.PropertyChanged += DkDocumentsPrikaz_PropertyChanged;
            if (AdresOhr != null)
                AdresOhr.PropertyChanged += AdresOhr_PropertyChanged;
            
            // Property change tracking starts last, after defaults and children are in place.
            StartTrackPropertiesChanges();
        }

        protected override void SaveCommandMethod()
        {
            // Multiple edit bypasses all child validation and saving.
            if (IsMultipleEdit)
            {
                UpdateMultipleEntities();
                return;
            }

            if (IsCreation && IsPoliceDepartmentProgram)
            {
                var fac = InjectionKernelHelper.Get<SecuredObjectsFacade>();
                // The duplicate check runs only for a positive ObjNumber; a found number shows a
                // warning and cancels the whole save.
                if (CurrentEntity.ObjNumber != null && CurrentEntity.ObjNumber > 0 && fac.FindObjNumber((int?) CurrentEntity.ObjNumber))
                {
                    ((App) Application.Current).WndManager.ShowWarningMessage("Такой Номер объекта уже есть в базе."); 
                    return;
                }
            }

            // Date checks compare against today's date, so a document dated later today still
            // passes.
            var curDate = System.DateTime.Today;

            if (_dogohrChanged)
            {
                // The contract document is checked only when a number or a date was entered; a
                // changed but blank document is skipped and not saved. Dates are tested through
                // their string form.
                if (!string.IsNullOrWhiteSpace(DogOhrDoc.nomdocstr) || !string.IsNullOrWhiteSpace(DogOhrDoc.datedoc.ToString()))
                {
                    // A future date, a missing number or a missing date each show a warning and
                    // stop the save before anything is stored.
                    if (DogOhrDoc.datedoc > curDate)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата договора не может быть больше текущей.");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(DogOhrDoc.nomdocstr))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Номер договора.");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(DogOhrDoc.datedoc.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата договора.");
                        return;
                    }
                    _dogohrOK = true;
                }
            }

            if (_starshiyChanged || _dkChanged)
            {
                // The order document counts as filled when it has a number, a date, or an employee
                // in the linked dk record.
                if (!string.IsNullOrWhiteSpace(StarshiyDoc.nomdocstr) || !string.IsNullOrWhiteSpace(StarshiyDoc.datedoc.ToString()) || (DkDocumentsPrikaz.UidKli ?? Guid.Empty) != Guid.Empty)
                {
                    if (StarshiyDoc.datedoc > curDate)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата приказа не может быть больше текущей.");
                        return;
                    }
                    if ((DkDocumentsPrikaz.UidKli ?? Guid.Empty) == Guid.Empty)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Сотрудник в приказе.");
                        return;
                    }
                    // Unlike the contract, a missing number defaults to "-" and a missing date to
                    // today; only the employee is required.
                    if (string.IsNullOrWhiteSpace(StarshiyDoc.nomdocstr))
                    {
                        StarshiyDoc.nomdocstr = "-";
                    }
                    if (string.IsNullOrWhiteSpace(StarshiyDoc.datedoc.ToString()))
                    {
                        StarshiyDoc.datedoc = System.DateTime.Today;
                    }
                    _starshiyOK = true;
                }
            }

            if (_adresohrChanged)
            {
                // The address is checked only when a region code or obl was entered, and then both
                // are required.
                if (!string.IsNullOrWhiteSpace(AdresOhr.na_cd_reg) || !string.IsNullOrWhiteSpace(AdresOhr.obl))
                {
                    if (string.IsNullOrWhiteSpace(AdresOhr.na_cd_reg))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Регион в Адресе объекта.");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(AdresOhr.obl))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Область в Адресе объекта.");
                        return;
                    }
                    // A valid address has dateot restamped with the current time before it is
                    // stored.
                    AdresOhr.dateot = DateTime.Now;
                    _adresohrOK = true;
                }
            }
            
            // The object is stored first; its UidOhrobj is then copied into each validated child
            // as ParentUid, with ParentType derived from the object.
            Repository.AddOrUpdateEntity(CurrentEntity);
            if (_dogohrOK)
            {
                DogOhrDoc.ParentUid = CurrentEntity.UidOhrobj;
                DogOhrDoc.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(CurrentEntity);
                _docRepos.AddOrUpdateEntity(DogOhrDoc);
            }
            if (_starshiyOK)
            {
                StarshiyDoc.ParentUid = CurrentEntity.UidOhrobj;
                StarshiyDoc.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(CurrentEntity);
                _docRepos.AddOrUpdateEntity(StarshiyDoc);

                // StarshiyDoc is stored before the dk record takes its uidoc, and the object then
                // takes the dk employee, or Guid.Empty when none is set.
                DkDocumentsPrikaz.uidoc = StarshiyDoc.uidoc;
                _dkRepos.AddOrUpdateEntity(DkDocumentsPrikaz);
                CurrentEntity.UidKli = DkDocumentsPrikaz.UidKli??Guid.Empty;


            }
            if (_adresohrOK)
            {
                AdresOhr.ParentUid = CurrentEntity.UidOhrobj;
                AdresOhr.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(CurrentEntity);
                // The full address is recomputed right before storing so addr_full matches the
                // final address parts.
                var a = ValmeVan.Domain.Facade.AddressesFacade.GetFullAddrStr(AdresOhr);
                AdresOhr.addr_full = a;
                _addrRepos.AddOrUpdateEntity(AdresOhr);
            }

            // Status 2 is set on new objects in SetCurrentEntity; such objects are switched to the
            // in-use status through ChangeStatusToUsing after saving.
            if (CurrentEntity.pr_status == 2)
            {
                ChangeStatusToUsing(new System.Collections.ObjectModel.ObservableCollection<mgo_ohrobj>() { CurrentEntity });
            }

            // RecalcWithGunFlag runs on the saved object before the base save, so any values it
            // changes are in place when the base save finishes.
            SecuredObjectsFacade f = InjectionKernelHelper.Get<SecuredObjectsFacade>();
            var entsForCalc = new List<mgo_ohrobj>() { CurrentEntity };
            f.RecalcWithGunFlag(entsForCalc, null);

            base.SaveCommandMethod();
        }
    }
}
