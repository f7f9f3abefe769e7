/*
 * Drives the editor for a single founder record or a group of them, together with up to two linked
 * address records held in AdresUchU and AdresUchF. SetCurrentEntity must run first: it loads or
 * creates both addresses from the record's status and the first address's type, then subscribes
 * handlers that stamp edit metadata, keep the two address types paired and flag which address was
 * touched. SaveCommandMethod checks dates and each touched address, writes the record, reloads it
 * and writes the flagged addresses under the reloaded key. It then recalculates the owning
 * organization. Commands fill the addresses from a region dialog or a street lookup, and street
 * lookups fill the shared PoliceDepartments list whose selection rewrites an address region code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Input;
using AutoMapper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Gui.Controls.AutoComplete;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.GuiModels;
using ValmeVan.Domain.GuiModels.UchetOrg;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    /// <summary>
    /// Editor view model over mgo_uch entities; the base class supplies CurrentEntity, Repository,
    /// IsNew, IsMultipleEdit, Mode and the save and change-tracking plumbing used below.
    /// </summary>
    public class EditFoundersViewModel : EditorBaseViewModel<mgo_uch>
    {
      
        #region properties

        private IAddressesRepository _addrRepos;
        private IRegionsRepository _regionsRepository;
        private IStreetsRepository _streetsRepository;
        private IOrganizationsRepository _orgsRepos; 
        /// <summary>
        /// Set by the address PropertyChanged handlers and cleared on every SetCurrentEntity; a
        /// save validates an address only when its flag is set.
        /// </summary>
        private bool _adresuchuChanged = false;
        private bool _adresuchfChanged = false;
        /// <summary>
        /// Set only inside SaveCommandMethod once an address passes validation; only addresses with
        /// this flag set are written after the record is saved.
        /// </summary>
        private bool _adresuchuOK = false;
        private bool _adresuchfOK = false;

        public IQueryable<mgo_region> AllRegions
        {
            get
            {
                // The query is returned unmaterialized, so any filtering a consumer adds runs when
                // it is enumerated.
                return _regionsRepository.Entities;
            }
        }

        public List<mgo_slov> SlovTipAdresU
        {
            get
            {
                // Rebuilt on every read from dictionary 7021, keeping the type values 9, 10 and
                // 11, which are the values GetAddrByKeyU and the handlers can give AdresUchU.tip.
                return MainDict.Entities.Where(r => r.nomsl == 7021 && (r.valsl == 9 || r.valsl == 10 || r.valsl == 11)).ToList();
            }
        }

        public List<mgo_slov> SlovTipAdresF
        {
            get
            {
                // Same dictionary as SlovTipAdresU but with 14 in place of 9, matching the values
                // GetAddrByKeyF and the status handler assign to AdresUchF.tip (10, 11 or 14).
                return MainDict.Entities.Where(r => r.nomsl == 7021 && (r.valsl == 14 || r.valsl == 10 || r.valsl == 11)).ToList();
            }
        }

        public List<mgo_slov> SlovStatus
        {
            get
            {
                // Status choices from dictionary 7035 with archived rows excluded, rebuilt on
                // every read.
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7035).ToList();
            }
        }

        /// <summary>
        /// Cleared whenever the status is "2", either by GetAddrByKeyU during loading or by
        /// CurrentEntity_PropertyChanged, and set again when the status becomes "1".
        /// </summary>
        private bool _addr1TypeEnabled = true;
        public const string Addr1TypeEnabledPropertyName = "Addr1TypeEnabled";

        public bool Addr1TypeEnabled
        {
            get
            {
                return _addr1TypeEnabled;
            }

            set
            {
                // Like every setter here, an unchanged value returns early so no PropertyChanged
                // is raised.
                if (_addr1TypeEnabled == value)
                {
                    return;
                }

                var oldValue = _addr1TypeEnabled;
                _addr1TypeEnabled = value;

                RaisePropertyChanged(Addr1TypeEnabledPropertyName);
            }
        }

        /// <summary>
        /// Starts collapsed and is collapsed again in SetCurrentEntity; GetAddrByKeyU then shows it
        /// and GetAddrByKeyF makes the final choice, hiding it only for a first address of type 9.
        /// </summary>
        private Visibility _addr2Visibility = Visibility.Collapsed;
        public const string Address2VisibilityPropertyName = "Address2Visibility";

        public Visibility Address2Visibility
        {
            get
            {
                return _addr2Visibility;
            }

            set
            {
                if (_addr2Visibility == value)
                {
                    return;
                }

                var oldValue = _addr2Visibility;
                _addr2Visibility = value;

                RaisePropertyChanged(Address2VisibilityPropertyName);
            }
        }

        /// <summary>
        /// True when SetCurrentEntity was given an empty selection, that is, when a new record is
        /// being created.
        /// </summary>
        private bool _isCreation = true;
        public const string IsCreationPropertyName = "IsCreation";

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

                RaisePropertyChanged(IsCreationPropertyName);
            }
        }

        /// <summary>
        /// Replaced wholesale in SetCurrentEntity; AdresUchU_PropertyChanged is attached to the new
        /// instance only after the replacement.
        /// </summary>
        private mgo_address _adresUchU = new mgo_address();
        public const string AdresUchUPropertyName = "AdresUchU";

        public mgo_address AdresUchU
        {
            get
            {
                return _adresUchU;
            }

            set
            {
                if (_adresUchU == value)
                {
                    return;
                }

                var oldValue = _adresUchU;
                _adresUchU = value;

                RaisePropertyChanged(AdresUchUPropertyName);
            }
        }


        private mgo_address _adresUchF = new mgo_address();
        public const string AdresUchFPropertyName = "AdresUchF";

        public mgo_address AdresUchF
        {
            get
            {
                return _adresUchF;
            }

            set
            {
                if (_adresUchF == value)
                {
                    return;
                }

                var oldValue = _adresUchF;
                _adresUchF = value;

                RaisePropertyChanged(AdresUchFPropertyName);
            }
        }

        /// <summary>
        /// Shared by both addresses: either street lookup command overwrites it, and SetRegion
        /// resets it to null.
        /// </summary>
        private List<mgo_slstrmom> _policeDepartments = new List<mgo_slstrmom>();
        public const string PoliceDepartmentsPropertyName = "PoliceDepartments";

        public List<mgo_slstrmom> PoliceDepartments
        {
            get
            {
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

                RaisePropertyChanged(PoliceDepartmentsPropertyName);
            }
        }

        private mgo_slstrmom _selectedPoliceDept1;
        public const string SelectedPoliceDept1PropertyName = "SelectedPoliceDept1";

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

                // A department with a name and a non-blank full name supplies the address region
                // code; the region text is set to a fixed value and the district and city fields
                // are blanked.
                if (_selectedPoliceDept1 != null && _selectedPoliceDept1.DepName != null && !string.IsNullOrWhiteSpace(_selectedPoliceDept1.FullName))
                {
                    AdresUchU.na_cd_reg = _selectedPoliceDept1.DepName.na_cd_reg;
                    AdresUchU.obl = "Г. МОСКВА";
                    AdresUchU.ron = "";
                    AdresUchU.gor = "";
                }
                else
                {
                    // Otherwise a code containing "Z001.Z045" and longer than nine characters is
                    // cut to nine, so "Z001.Z045.Z012" becomes "Z001.Z045".
                    if (AdresUchU.na_cd_reg != null && AdresUchU.na_cd_reg.Contains("Z001.Z045") && AdresUchU.na_cd_reg.Length > 9)
                    {
                        AdresUchU.na_cd_reg = AdresUchU.na_cd_reg.Substring(0, 9);
                    }
                }
                RaisePropertyChanged(SelectedPoliceDept1PropertyName);
            }
        }

        private mgo_slstrmom _selectedPoliceDept2;
        public const string SelectedPoliceDept2PropertyName = "SelectedPoliceDept2";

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

                // Same rule as SelectedPoliceDept1, applied to AdresUchF.
                if (_selectedPoliceDept2 != null && _selectedPoliceDept2.DepName != null && !string.IsNullOrWhiteSpace(_selectedPoliceDept2.FullName))
                {
                    AdresUchF.na_cd_reg = _selectedPoliceDept2.DepName.na_cd_reg;
                    AdresUchF.obl = "Г. МОСКВА";
                    AdresUchF.ron = "";
                    AdresUchF.gor = "";
                }
                else
                {
                    if (AdresUchF.na_cd_reg != null && AdresUchF.na_cd_reg.Contains("Z001.Z045") && AdresUchF.na_cd_reg.Length > 9)
                    {
                        AdresUchF.na_cd_reg = AdresUchF.na_cd_reg.Substring(0, 9);
                    }
                }

                RaisePropertyChanged(SelectedPoliceDept2PropertyName);
            }
        }

        #endregion properties

        #region commands

        /// <summary>
        /// Команда выбор региона для адреса
        /// </summary>
        public RelayCommand<string> SelectAdresUchURegionCommand { get; private set; }

        /// <summary>
        /// Команда выбора региона для фактического адреса
        /// </summary>
        public RelayCommand<string> SelectAdresUchFRegionCommand { get; private set; }

        /// <summary>
        /// Команда выбор подстановки улицы
        /// </summary>
        public RelayCommand<AutoCompleteArgs> StreetPatternChangedCommand { get; private set; }

        /// <summary>
        /// Показать информацию о адресе (для Юр и Физ лица)
        /// </summary>
        public RelayCommand<KeyEventArgs> ShowStreetHintCommand1 { get; private set; }

        /// <summary>
        /// Показать информацию о адресе (для Юр и Физ лица)
        /// </summary>
        public RelayCommand<KeyEventArgs> ShowStreetHintCommand2 { get; private set; }
      
        #endregion commands

        #region ctor

        /// <summary>
        /// ctor
        /// </summary>
        public EditFoundersViewModel(IFoundersRepository repository, IAddressesRepository addrRepos, IRegionsRepository regionsRepository, IStreetsRepository streetsRepository, IOrganizationsRepository orgsRepos)
            : base(repository)
        {
            // Repositories are kept for address loading and saving, region listing, street and
            // department lookups, and organization lookup after a save.
            _addrRepos = addrRepos;
            _regionsRepository = regionsRepository;
            _streetsRepository = streetsRepository;
            _orgsRepos = orgsRepos;

            // In the designer the record is replaced by a stub so bindings have something to
            // display.
            if (IsInDesignMode)
            {
                // Code runs in Blend --> create design time data.
                CurrentEntity  = new mgo_uch { rname = "test" };
            }
            // The command parameter is passed to the region dialog; the dialog's result goes to
            // SetRegion, which ignores null, so a dialog that returns nothing leaves the address
            // unchanged.
            SelectAdresUchFRegionCommand = new RelayCommand<string>(s =>
            {
                var selReg = (((App) Application.Current).WndManager.ShowSelectRegionDialog(s));
                SetRegion(selReg, AdresUchF);
            });
            SelectAdresUchURegionCommand = new RelayCommand<string>(s =>
            {
                var selReg = (((App) Application.Current).WndManager.ShowSelectRegionDialog(s));
                SetRegion(selReg, AdresUchU);
            });
            // An empty pattern cancels the binding instead of querying; any other pattern becomes
            // the suggestion source from the streets repository.
            StreetPatternChangedCommand = new RelayCommand<AutoCompleteArgs>(args =>
            {
                if (string.IsNullOrEmpty(args.Pattern))
                {
                    args.CancelBinding = true;
                    return;
                }
                args.DataSource = _streetsRepository.GetStreets(args.Pattern);
            });
            // F1 or a null argument opens the street hint for AdresUchU, and the chosen street
            // reloads PoliceDepartments. Any other key except Return looks up departments by the
            // typed street name when it is not blank. Return does nothing.
            ShowStreetHintCommand1 = new RelayCommand<KeyEventArgs>(args =>
            {
                if (args != null && args.Key == Key.F1)
                {
                    EditAddressesViewModel.ShowStreetHint(AdresUchU, _streetsRepository, str => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str));
                }
                else
                {
                    if (args != null && (args.Key != Key.F1 && args.Key != Key.Return))
                    {
                        if (!string.IsNullOrWhiteSpace(AdresUchU.street))
                            PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null, AdresUchU.street);
                    }
                    else if (args == null)
                    {
                        EditAddressesViewModel.ShowStreetHint(AdresUchU, _streetsRepository, str => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str));
                    }
                }
            });

            // Same key handling as ShowStreetHintCommand1 but for AdresUchF, writing into the same
            // PoliceDepartments list.
            ShowStreetHintCommand2 = new RelayCommand<KeyEventArgs>(args =>
            {
                if (args != null && args.Key == Key.F1)
                {
                    EditAddressesViewModel.ShowStreetHint(AdresUchF, _streetsRepository, str => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str));
                }
                else
                {
                    if (args != null && (args.Key != Key.F1 && args.Key != Key.Return))
                    {
                        if (!string.IsNullOrWhiteSpace(AdresUchF.street))
                            PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null, AdresUchF.street);
                    }
                    else if (args == null)
                    {
                        EditAddressesViewModel.ShowStreetHint(AdresUchF, _streetsRepository, str => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str));
                    }
                }
            });

        }

        /// <summary>
        /// Copies the region code and its three name parts into the address and clears om; a null
        /// region is ignored.
        /// </summary>
        private void SetRegion(mgo_region region, mgo_address addr)
        {
            if (region != null)
            {
                addr.na_cd_reg = region.na_cd;
                addr.obl = region.Domain;
                addr.ron = region.Area;
                addr.gor = region.City;
                addr.om = null;
				// The department list is emptied on every region change, so a new street lookup is
				// needed to fill it again.
				PoliceDepartments = null;
            }
        }

        #endregion ctor

       
        /// <summary>
        /// Existing records get the edit date, login and short name stamped on any property change;
        /// new records keep the stamps written in SetCurrentEntity.
        /// </summary>
        private void CurrentEntity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!IsNew)
            {
                CurrentEntity.DateEdit = DateTime.Now;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
            }
            // A status change sets pr_status to 2 and picks the address type pair; a status other
            // than "1" or "2" only sets pr_status.
            if (e.PropertyName == "ur_status")
            {
                CurrentEntity.pr_status = 2;
                //если в Status выбран "1. Действующая", то Тип адреса для АдресаУчредителя = "10", а для ФактАдресаУчредителя = "11".
                if (CurrentEntity.ur_status == "1")
                {
                    AdresUchU.tip = 10;
                    AdresUchF.tip = 11;
                    Addr1TypeEnabled = true;
                    Address2Visibility = Visibility.Visible;
                }
                    //если в Status выбран "2. Неактивна", то Тип адреса для АдресаУчредителя = "10", а для ФактАдресаУчредителя = "14".
                else
                    if (CurrentEntity.ur_status == "2")
                    {
                        AdresUchU.tip = 10;
                        AdresUchF.tip = 14;
                        Addr1TypeEnabled = false;
                        Address2Visibility = Visibility.Visible;
                    }
            }
        }

        /// <summary>
        /// Any change marks the first address as touched and stamps its edit date and login.
        /// </summary>
        private void AdresUchU_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _adresuchuChanged = true;
            AdresUchU.DateEdit = DateTime.Now;
            AdresUchU.inspector = ProgramContext.CurrentUser.login;
            // A type change first collapses the second address, then pairs the types: 10 gives
            // AdresUchF 11, 11 gives it 10. The second address is shown again only when the status
            // is "1". Type 9 leaves it collapsed.
            if (e.PropertyName == "tip")
            {
                Address2Visibility = Visibility.Collapsed;
                if (AdresUchU.tip == 10)
                {
                    AdresUchF.tip = 11;
                    if (CurrentEntity.ur_status == "1")
                    {
                        Address2Visibility = Visibility.Visible;
                    }
                }
                if (AdresUchU.tip == 11)
                {
                    AdresUchF.tip = 10;
                    if (CurrentEntity.ur_status == "1")
                    {
                        Address2Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the second address as touched and stamps its edit date and login.
        /// </summary>
        private void AdresUchF_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _adresuchfChanged = true;
            AdresUchF.DateEdit = DateTime.Now;
            AdresUchF.inspector = ProgramContext.CurrentUser.login;
        }

        /// <summary>
        /// Base rules are checked first; a multi-record edit needs at least one tracked change, and
        /// a single edit needs pr_status, name, status and the string form of dateot to be present.
        /// </summary>
        protected override bool CanExecuteSaveCommandMethod()
        {
            if (!base.CanExecuteSaveCommandMethod())
                return false;
            if (IsMultipleEdit)
            {
                return ChangedProperties.Count > 0;
            }
            if (CurrentEntity.pr_status != null && !string.IsNullOrEmpty(CurrentEntity.rname) && !string.IsNullOrEmpty(CurrentEntity.ur_status) && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString()))
                return true;
            return false;
        }

        public override void SetCurrentEntity(List<mgo_uch> selectedKeys, object parentVm)
        {
            // Runs first so CurrentEntity holds the loaded or new record before anything below
            // reads it.
            base.SetCurrentEntity(selectedKeys, parentVm);

            // Per-record flags are reset so a previous record's edits are not saved against this
            // one.
            _adresuchuChanged = false;
            _adresuchfChanged = false;
            _adresuchuOK = false;
            _adresuchfOK = false;

            IsCreation = selectedKeys.Count == 0;
            Address2Visibility = Visibility.Collapsed;
            // Attached before the defaults below are written.
            CurrentEntity.PropertyChanged += CurrentEntity_PropertyChanged;
            if (selectedKeys.Count == 0)
            {
                // A new record is linked to the organization currently selected in the
                // organizations list, if there is one.
                if (ViewModelLocator.OrganizationsStatic.SelectedEntity != null)
                {
                    CurrentEntity.UidUl = ViewModelLocator.OrganizationsStatic.SelectedEntity.UidUl;
                }
                CurrentEntity.DateAdd = DateTime.Now;
                CurrentEntity.ProgType = (short)ProgramContext.ProgramType;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
                // In full mode a new record starts with pr_status 2, status "2" and today's start
                // date.
                if (Mode == Consts.EditModes.Full)
                {
                    CurrentEntity.pr_status = 2;
                    CurrentEntity.ur_status = "2";
                    CurrentEntity.dateot = DateTime.Today;
                }
            }

            // A blank status defaults to "2", so GetAddrByKeyU never receives a blank status.
            if (string.IsNullOrWhiteSpace(CurrentEntity.ur_status))
                CurrentEntity.ur_status = "2";

            // Order matters: the second lookup takes the first address's type. Example: status "1"
            // with a stored type 11 first address leads GetAddrByKeyF to look for type 10; status
            // "1" with none stored creates a type 9 address, and GetAddrByKeyF then creates a type
            // 11 one.
            AdresUchU = GetAddrByKeyU(CurrentEntity.UidUch, CurrentEntity.ur_status);
            AdresUchF = GetAddrByKeyF(CurrentEntity.UidUch, AdresUchU.tip, CurrentEntity.ur_status);

            // If either address has a region code containing "Z001.Z045", the department list is
            // loaded with a null street.
            if ((AdresUchU.na_cd_reg != null && AdresUchU.na_cd_reg.Contains("Z001.Z045")) || (AdresUchF.na_cd_reg != null && AdresUchF.na_cd_reg.Contains("Z001.Z045")))
            {
                PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null);
            }

            // Handlers are attached only after both addresses are loaded, so loading does not mark
            // them as touched; change tracking starts last, after all defaults are written.
            AdresUchU.PropertyChanged += AdresUchU_PropertyChanged;
            AdresUchF.PropertyChanged += AdresUchF_PropertyChanged;
            StartTrackPropertiesChanges();
        }

        protected override void SaveCommandMethod()
        {
            // A multi-record edit skips every check below and ends here.
            if (IsMultipleEdit)
            {
                UpdateMultipleEntities();
                return;
            }
            var d = System.DateTime.Today;
            // A start date after today cancels the whole save with a warning.
            if (CurrentEntity.dateot>d)
            {
                ((App) Application.Current).WndManager.ShowWarningMessage("\"Дата начала\" не может быть больше текущей.");
                return;
            }
            // The birthday must fall on or before this day eighteen years ago: someone born
            // exactly eighteen years ago today passes, and someone born a day later is rejected.
            if (CurrentEntity.birthday > d.AddYears(-18))
            {
                ((App)Application.Current).WndManager.ShowWarningMessage("Проверьте дату рождения. Учредителю не может быть меньше 18 лет.");
                return;
            }
            if (_adresuchuChanged)
            {
                // An address with both region code and region name blank is treated as left empty:
                // it is neither checked nor saved. If exactly one of them is blank, a warning is
                // shown and the save stops before anything is written.
                if (!(string.IsNullOrWhiteSpace(AdresUchU.na_cd_reg) && string.IsNullOrWhiteSpace(AdresUchU.obl)))
                {
                    if (string.IsNullOrWhiteSpace(AdresUchU.na_cd_reg))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Регион в Адресе учредителя.");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(AdresUchU.obl))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Область в Адресе учредителя.");
                        return;
                    }

                    _adresuchuOK = true;
                }
            }
            if (_adresuchfChanged)
            {
                // The same check as for the first address; its warnings use the same wording.
                if (!(string.IsNullOrWhiteSpace(AdresUchF.na_cd_reg) && string.IsNullOrWhiteSpace(AdresUchF.obl)))
                {
                    if (string.IsNullOrWhiteSpace(AdresUchF.na_cd_reg))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Регион в Адресе учредителя.");
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(AdresUchF.obl))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Область в Адресе учредителя.");
                        return;
                    }
                    _adresuchfOK = true;
                }
            }

            // The record is written and reloaded first, and the reloaded UidUch is what both
            // addresses take as ParentUid.
            Repository.AddOrUpdateEntity(CurrentEntity);
            CurrentEntity = Repository.GetEntityByEntity(CurrentEntity);

            if (_adresuchuOK)
            {
                AdresUchU.ParentUid = CurrentEntity.UidUch;
                // Parent type comes from the saved record, and the full address text is rebuilt
                // from the current fields before writing.
                AdresUchU.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(CurrentEntity);
                AdresUchU.inspector = ProgramContext.CurrentUser.login;
                string addrStr = AddressesFacade.GetFullAddrStr(AdresUchU);
                AdresUchU.addr_full = addrStr;
                _addrRepos.AddOrUpdateEntity(AdresUchU);
            }
            if (_adresuchfOK)
            {
                AdresUchF.ParentUid = CurrentEntity.UidUch;
                AdresUchF.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(CurrentEntity);
                AdresUchF.inspector = ProgramContext.CurrentUser.login;
                string addrStr = AddressesFacade.GetFullAddrStr(AdresUchF);
                AdresUchF.addr_full = addrStr;
                _addrRepos.AddOrUpdateEntity(AdresUchF);
            }

            // A record with pr_status 2, including any whose status was just changed, is passed to
            // ChangeStatusToUsing as a one-item collection.
            if (CurrentEntity.pr_status == 2)
            {
                ChangeStatusToUsing(new ObservableCollection<mgo_uch> { CurrentEntity });
            }

            // Progress text from the recalculation is sent to the main window title on the UI
            // thread.
            Action<string> _callback = log => DispatcherHelper.CheckBeginInvokeOnUI( () => ((App)Application.Current).WndManager.SetMainTitle(log));
            var ogrSrv = InjectionKernelHelper.Get<OrganizationsFacade>();

            // Organizations with the record's UidUl are recalculated with the progress callback.
            var o = _orgsRepos.Entities.Where(k => k.UidUl == CurrentEntity.UidUl);
            if (o != null)
            {
                ogrSrv.RecalcWithGunFlag(o.ToList(), _callback);
            }
            // The base save runs only after the record, its addresses and the recalculation are
            // done.
            base.SaveCommandMethod();
        }

        /// <summary>
        /// Picks the newest active (pr_status 1) address of the record by dateot. Status "1"
        /// prefers type 9 or 11 and falls back to 10. Status "2" accepts only type 10 and disables
        /// the type selector. Any other status skips the query. If nothing is found, a new address
        /// is built, with type 9 when the record's own status is blank or "1" and 10 otherwise.
        /// </summary>
        protected mgo_address GetAddrByKeyU(Guid key, string ur_status)
        {
            mgo_address val = null;
            switch (ur_status)
            {
                case "1":
                    val = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == key && d.pr_status == 1 && (d.tip == 9 || d.tip == 11));
                    if (val == null)
                        val = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == key && d.pr_status == 1 && d.tip == 10);

                    break;
                case "2":
                    Addr1TypeEnabled = false;
                    val = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == key && d.pr_status == 1 && d.tip == 10);
                    break;
            }
            if (val == null)
            {
                val = new mgo_address
                {
                    DateAdd = DateTime.Now,
                    dateot = DateTime.Today,
                    tip = (string.IsNullOrWhiteSpace(CurrentEntity.ur_status) || CurrentEntity.ur_status == "1" ? (short)9 : (short)10),
                    pr_status = 1,
                    ProgType = (short)ProgramContext.ProgramType
                };
            }
            // Always shown here; GetAddrByKeyF makes the final visibility choice.
            Address2Visibility = Visibility.Visible;
            return val;
        }

        /// <summary>
        /// Chooses the second address from the first address's type. Type 11 pairs with a stored or
        /// new type 10. Type 10 pairs with 11 when the status is "1", otherwise 14. Type 9 always
        /// gets a new type 11 address without querying and keeps the second address collapsed. Any
        /// other type returns null.
        /// </summary>
        protected mgo_address GetAddrByKeyF(Guid key, int adrType, string ur_status)
        {
            mgo_address val = null;
            int _tip = 0;

            switch (adrType)
            {
                case 11:
                    val = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == key && d.pr_status == 1 && d.tip == 10);
                    if (val == null)
                        val = new mgo_address
                        {
                            DateAdd = DateTime.Now,
                            dateot = DateTime.Today,
                            tip = 10,
                            pr_status = 1,
                            ProgType = (short)ProgramContext.ProgramType
                        };
                    Address2Visibility = Visibility.Visible;
                    break;
                case 10:
                    // Example: a status "2" record whose first address is type 10 looks for the
                    // newest active type 14 address.
                    _tip = (ur_status == "1" ? 11 : 14);
                    val = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == key && d.pr_status == 1 && d.tip == _tip);
                    if (val == null)
                        val = new mgo_address
                        {
                            DateAdd = DateTime.Now,
                            dateot = DateTime.Today,
                            tip = (short)_tip,
                            pr_status = 1,
                            ProgType = (short)ProgramContext.ProgramType
                        };
                    Address2Visibility = Visibility.Visible;
                    break;
                case 9:
                    if (val == null)
                        val = new mgo_address
                        {
                            DateAdd = DateTime.Now,
                            dateot = DateTime.Today,
                            tip = 11,
                            pr_status = 1,
                            ProgType = (short)ProgramContext.ProgramType
                        };
                    Address2Visibility = Visibility.Collapsed;
                    break;
            }
            return val;
        }

    }
}
