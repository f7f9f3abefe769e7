/*
 * Edits one address record, or several at once, on top of EditorBaseViewModel. SetCurrentEntity
 * either fills defaults for a new record or loads police departments for an existing record whose
 * region code contains "Z001.Z045", and then starts change tracking. The region dialog, the street
 * hint dialog and the police department selection all write region fields into CurrentEntity and
 * refill PoliceDepartments. Once StartTrackingFullAddress has run, edits to address parts rebuild
 * addr_full and stamp editor data on existing records. Saving checks the date, recalculates flags
 * on the parent record through a facade chosen by ParentType, runs the base save and refreshes the
 * parent table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Presentation.ViewModel.Details;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Facade;
using System.ComponentModel;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    /// <summary>
    /// Вид модели для редактора адресов
    /// </summary>
    public class EditAddressesViewModel : EditorBaseViewModel<mgo_address>
    {

        #region Variables

        /// <summary>
        /// Used for the region code dictionary and for loading parent organizations during save.
        /// </summary>
        BellatorContext _context;
        /// <summary>
        /// Set in SetCurrentEntity; it supplies ParentKey and ParentObject when a new record is
        /// created.
        /// </summary>
        AddressesViewModel _parentVm;
        IStreetsRepository _streetsRepository;
        IRegionsRepository _regionsRepository;
        /// <summary>
        /// Used only in SaveCommandMethod, to load the parent record when ParentType is Tr;
        /// _kxoRepos plays the same role for Kxo.
        /// </summary>
        IEmployeesRepository _kliRepos;
        IWeaponRoomsRepository _kxoRepos;
        #endregion

        #region Properties

        /// <summary>
        /// Возвращает все записи регионов из бд
        /// </summary>
        public IQueryable<mgo_region> AllRegions
        {
            get
            {
                // Hands back the repository query as it is, without materializing it into a list.
                return _regionsRepository.Entities;
            }
        }

        /// <summary>
        /// Коды регионов для адресов
        /// </summary>
        public List<mgo_slovkodregion> SlovRegionCode
        {
            get
            {
                // Each read runs a new query and builds a new list, leaving out the row with code
                // "00".
                return _context.mgo_slovkodregion.Where(w => w.kodregion != "00").ToList();
            }
        }

        /// <summary>
        /// Типы адресов
        /// </summary>
        public List<mgo_slov> SlovTipAdres
        {
            get
            {
                // Filters the shared dictionary to the entries with nomsl 7021; each read builds a
                // new list.
                return MainDict.Entities.Where(r => r.nomsl == 7021).ToList();
            }
        }        

        /// <summary>
        /// Проверяет возможность сохранения
        /// </summary>
        /// <returns>Возвращает истину, если можно выполнить сохранение, иначе - ложь</returns>
        protected override bool CanExecuteSaveCommandMethod()
        {
            // The base checks come first. In multiple edit, save is enabled only when at least one
            // property has changed. For a single record, the date, region code, region name and
            // full address must all be non-empty, and dateot is tested through its string form.
            if (base.CanExecuteSaveCommandMethod())
            {
                if (IsMultipleEdit)
                {
                    return ChangedProperties.Count > 0;
                }
                else
                {
                    return !string.IsNullOrEmpty(CurrentEntity.dateot.ToString())
                    && !string.IsNullOrEmpty(CurrentEntity.na_cd_reg)
                    && !string.IsNullOrEmpty(CurrentEntity.obl)
                    &&!string.IsNullOrEmpty(CurrentEntity.addr_full)
                    ;
                }
            }
            return false;
        }

        #region Police Depts

        /// <summary>
        /// Passed to RaisePropertyChanged so bindings can tell which property changed.
        /// </summary>
        public const string SelectedPoliceDeptPropertyName = "SelectedPoliceDept";

        mgo_slstrmom _selectedPoliceDept = null;
        /// <summary>
        /// Sets and gets the SelectedPoliceDept property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public mgo_slstrmom SelectedPoliceDept
        {
            get
            {
                return this._selectedPoliceDept;
            }
            set
            {
                // Assigning the same department again returns here, so the region fields are not
                // reset and no event is raised.
                if (this._selectedPoliceDept == value)
                {
                    return;
                }

                this._selectedPoliceDept = value;

                //Устанавливаем регион из выбранного отдела полиции
                if (this._selectedPoliceDept != null && _selectedPoliceDept.DepName != null && !String.IsNullOrWhiteSpace(_selectedPoliceDept.FullName))
                {
                    // A department with DepName and a non-blank FullName sets the region code from
                    // DepName, fixes the region to "Г. МОСКВА" with KodRegion "77", and blanks the
                    // district and city.
                    this.CurrentEntity.na_cd_reg = this._selectedPoliceDept.DepName.na_cd_reg;
                    this.CurrentEntity.obl = "Г. МОСКВА";
                    this.CurrentEntity.KodRegion = "77";
                    this.CurrentEntity.ron = "";
                    this.CurrentEntity.gor = "";
                }
                else
                {
                    //Если необходимо регион сбрасывается в 77
                    if (this.CurrentEntity.na_cd_reg != null && this.CurrentEntity.na_cd_reg.Contains("Z001.Z045") && this.CurrentEntity.na_cd_reg.Length > 9)
                    {
                        // For example, na_cd_reg "Z001.Z045.Z010" (14 characters) is cut to
                        // "Z001.Z045". The cut always keeps the first nine characters, whatever
                        // position the matched text has.
                        this.CurrentEntity.na_cd_reg = this.CurrentEntity.na_cd_reg.Substring(0, 9);
                        this.CurrentEntity.KodRegion = "77";
                    }
                }

                // Raised after either branch, whether or not the region fields were changed.
                RaisePropertyChanged(SelectedPoliceDeptPropertyName);
            }
        }

        public const string PoliceDepartmentsPropertyName = "PoliceDepartments";

        /// <summary>
        /// Starts as an empty list, but SetRegionForCurrentEntity assigns null, so bindings can
        /// receive null.
        /// </summary>
        List<mgo_slstrmom> _policeDepartments = new List<mgo_slstrmom>();
        /// <summary>
        /// Sets and gets the PoliceDepartments property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public List<mgo_slstrmom> PoliceDepartments
        {
            get
            {
                return this._policeDepartments;
            }
            set
            {
                if (this._policeDepartments == value)
                {
                    return;
                }

                this._policeDepartments = value;
                RaisePropertyChanged(PoliceDepartmentsPropertyName);
            }
        }
        #endregion

        #endregion

        #region Commands       
        #region Show Street Hint
        /// <summary>
        /// Handles key presses in the street field; the rules are in the constructor.
        /// </summary>
        public RelayCommand<KeyEventArgs> ShowStreetHintCommand { get; private set; }

        #endregion Show Street Hint

        #region Select Region

        /// <summary>
        /// The string argument is passed unchanged to the region selection dialog.
        /// </summary>
        public RelayCommand<string> SelectRegionCommand { get; private set; }

        #endregion

        #region Navigate Full Address

        /// <summary>
        /// Address rebuilding only starts after this command runs. Each execution adds one more
        /// handler, and the handler is attached to the entity that is current at that moment only.
        /// </summary>
        public RelayCommand StartTrackingFullAddress { get; private set; }

        #endregion
        #endregion
        #region Constructor
        /// <summary>
        /// Инициализация новый модели вида для редактора
        /// </summary>
        /// <param name="context">Доступ к данным</param>
        /// <param name="repository">Репозиторий с сущностями для данной модели</param>
        /// <param name="streetsRepository">Репозиторий для записей улиц</param>
        /// <param name="kliRepos">Репозиторий для записей кли</param>
        /// <param name="kxoRepos">Репозиторий для записей кхо</param>
        /// <param name="regionsRepository">Репозиторий для записей регионов</param>
        public EditAddressesViewModel(BellatorContext context,
            IAddressesRepository repository,
            IStreetsRepository streetsRepository,
            IEmployeesRepository kliRepos,
            IWeaponRoomsRepository kxoRepos,
            IRegionsRepository regionsRepository)
            : base(repository)
        {
            _context = context;
            _streetsRepository = streetsRepository;
            _regionsRepository = regionsRepository;
            _kliRepos = kliRepos;
            _kxoRepos = kxoRepos;

            // A cancelled dialog yields null, which SetRegionForCurrentEntity ignores.
            SelectRegionCommand = new RelayCommand<string>(s =>
            {
                var regionEntity = ((App)App.Current).WndManager.ShowSelectRegionDialog(s);
                SetRegionForCurrentEntity(regionEntity);
            });

            StartTrackingFullAddress = new RelayCommand(() =>
            {
                CurrentEntity.PropertyChanged += CurrentEntity_PropertyChanged;
            });

            // F1 opens the street hint dialog. Any other key except Return reloads departments
            // from the typed street text. A null argument is treated as Enter and opens the
            // dialog. A Return key event with an argument does nothing.
            ShowStreetHintCommand = new RelayCommand<KeyEventArgs>(args =>
            {
                if (args != null && args.Key == Key.F1)
                {                    
                    // The lambda assigns PoliceDepartments and also returns the list, because
                    // ShowStreetHint expects a Func.
                    ShowStreetHint(CurrentEntity, _streetsRepository, str => { return PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str, ""); });
                }
                else if (args != null && args.Key != Key.F1 && args.Key!= Key.Return)
                {
                    if (!String.IsNullOrWhiteSpace(CurrentEntity.street))
                    {
                        // Looks up by the raw street text, whereas the hint path looks up by the
                        // chosen street object with an empty text.
                        PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null, CurrentEntity.street);
                    }
                }
                else if (args == null)
                {
                    //Нажат Enter
                    ShowStreetHint(CurrentEntity, _streetsRepository, str => { return PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str, ""); });
                }
            });
        }

        /// <summary>
        /// Показывает окно выбора из списка улиц с вводом маски названия
        /// </summary>
        /// <param name="entity">Текущий редактируемый адрес</param>
        /// <param name="streetRepos">Репозиторий для улиц</param>
        /// <param name="setPoliceDepts">Установка отделов полиции по выбранной улице</param>
        public static void ShowStreetHint(mgo_address entity, IStreetsRepository streetRepos, Func<mgo_streets, List<mgo_slstrmom>> setPoliceDepts)
        {
            // A blank street opens no dialog and changes nothing.
            if (!string.IsNullOrWhiteSpace(entity.street))
            {
                var dict = new Dictionary<string, object>();
                foreach (var s in streetRepos.GetStreets(entity.street))
                {
                    var key = s.rname;
                    // Duplicate street names get numbered keys so the dictionary accepts them all:
                    // a second "Lenina" becomes "Lenina (2)" and a third becomes "Lenina (3)". The
                    // counter restarts at 2 for every street.
                    int n = 2;
                    while (dict.ContainsKey(key))
                        key = s.rname + " (" + n++ + ")";
                    dict.Add(key, s);
                }

                // The dialog returns the chosen street object, or null on cancel. Only the plain
                // rname is stored, never the numbered key.
                object resultObj = ((App)App.Current).WndManager.ShowHintDialog(dict, "");
                if (resultObj != null)
                {
                    var resultStreet = (mgo_streets)resultObj;
                    entity.street = resultStreet.rname;
                    setPoliceDepts(resultStreet);
                }
            }
        }


        #endregion

        /// <summary>
        /// Copies the region's code, domain, area and city into the entity and clears om and
        /// KodRegion. KodRegion is then looked up by the first nine characters of the code against
        /// RegionFromAdres, and it stays null when the code is shorter than nine characters or
        /// nothing matches.
        /// </summary>
        private void SetRegionForCurrentEntity(mgo_region region)
        {
            if (region != null)
            {
                CurrentEntity.na_cd_reg = region.na_cd;
                CurrentEntity.obl = region.Domain;
                CurrentEntity.ron = region.Area;
                CurrentEntity.gor = region.City;
                CurrentEntity.om = null;
                CurrentEntity.KodRegion = null;

                if (CurrentEntity.na_cd_reg.Length >= 9)
                {
                    string kodRegZ = CurrentEntity.na_cd_reg.Substring(0, 9);
                    CurrentEntity.KodRegion = SlovRegionCode.FirstOrDefault(w => w.RegionFromAdres == kodRegZ)?.kodregion;
                }
                //сброс списка отделов полиции, чтобы снова собрать
                PoliceDepartments = null;
            }

        }

        #region Base Methods


        /// <summary>
        /// Установка текущего редактируемого объекта
        /// </summary>
        /// <param name="selectedKeys">Сущность</param>
        /// <param name="parentVm">Модель представления из которой вызывается окно детальной информации</param>
        public override void SetCurrentEntity(List<mgo_address> selectedKeys, object parentVm)
        {
            // The base call comes before any use of CurrentEntity below.
            this._parentVm = parentVm as AddressesViewModel;
            base.SetCurrentEntity(selectedKeys, parentVm);
            var parent = (AddressesViewModel)parentVm;
            
            // An empty selection means a new record, so parent link, audit fields, address type
            // and status are filled from the parent view model and the program context.
            if (selectedKeys.Count == 0)
            {
                //Присваиваем родительский ключ и тип
                CurrentEntity.ParentUid = _parentVm.ParentKey;
                CurrentEntity.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(
                    _parentVm.ParentObject);
                //Добавляем текущую дату
                CurrentEntity.DateAdd = DateTime.Now;
                // тип программ из enum
                CurrentEntity.ProgType = (short)ProgramContext.ProgramType;
                //Выбираем логин инспектора добавившего запись
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                //Выбираем фамилию инспектора добавившего запись из логина
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
                //Устанавливаем тип адреса в соотв. со значением таб. с ранг.
                CurrentEntity.tip = parent.SelectedNewAddrType;
                //Устанавливаем статус в В работе
                CurrentEntity.pr_status = (short)PrTypes.В_Работе;
                // для регистрации в качестве даты регистрации парамметр даты выезда делаем равным текущей дате
                if (Mode == 0)
                {
                    CurrentEntity.dateot = DateTime.Today;
                }

            }
            else
            {
                //Если уже установлен регион и это регион "Москвы" пробуем получить список отделов полиций по улице из адреса
                if (CurrentEntity.na_cd_reg != null && CurrentEntity.na_cd_reg.Contains("Z001.Z045"))
                {
                    //Список отделов полиций по улице из адреса
                    PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null, CurrentEntity.street);
                }
            }
            // Runs for both new and existing records, after all the defaults above have been
            // assigned.
            StartTrackPropertiesChanges();

        }

        /// <summary>
        /// Сохранение текущей записи
        /// </summary>
        protected override void SaveCommandMethod()
        {
            // Multiple edit only calls UpdateMultipleEntities; the date check, parent flag
            // recalculation, base save and parent refresh are all skipped.
            if (IsMultipleEdit)
            {
                UpdateMultipleEntities();
                return;
            }
            else
            {
                //если календарь выбран дата не больше текущей
                if (CurrentEntity.dateot > DateTime.Today)
                {
                    ((App)(App.Current)).WndManager.ShowWarningMessage("Дата не может быть больше текущей.");
                    return;
                }
            }

            // Depending on ParentType, the parent rows with ParentUid are loaded into a list and
            // passed to the matching facade before the base save runs. Any other parent type skips
            // this step.
            if (CurrentEntity.ParentType == (int)AddrDocPrimParentTypesEnum.Tr)
            {
                // The facade is resolved through InjectionKernelHelper on every save.
                var empFacade = InjectionKernelHelper.Get<EmployesFacade>();
                var tr = _kliRepos.Entities.Where(k => k.UidKli == CurrentEntity.ParentUid).ToList();
                empFacade.RecalcWithGunFlag(tr);
            }
            //Если сохраняется адрес КХО
            else if (CurrentEntity.ParentType == (int)AddrDocPrimParentTypesEnum.Kxo)
            {
                var kxoFacade = InjectionKernelHelper.Get<WeaponRoomsFacade>();
                var kxo = _kxoRepos.Entities.Where(k => k.UidKxo == CurrentEntity.ParentUid).ToList();
                kxoFacade.RecalcFlagForKxo(kxo);
            }
            //Если сохраняется адрес ЮЛ
            else if (CurrentEntity.ParentType == (int)AddrDocPrimParentTypesEnum.Ul)
            {
                var ulFacade = InjectionKernelHelper.Get<OrganizationsFacade>();

                var ulList = _context.mgo_ul
                    .Where(w => w.UidUl == CurrentEntity.ParentUid).ToList();

                ulFacade.RecalcWithGunFlag(ulList);
            }
            // The parent table refresh follows the base save, so the list is reloaded after the
            // write.
            base.SaveCommandMethod();

            RefreshParentTable();
        }

        #region Refreshes the Parent VM

        /// <summary>
        /// Обновление представление содержащий таблицу с записями
        /// </summary>
        private void RefreshParentTable()
        {
            // Uses the base ParentVm, not _parentVm. The refresh happens only when the parent
            // implements ISelectorable.
            var vm = ParentVm as ISelectorable;
            if (vm != null)
                vm.RefreshParentVm();
        }

        #endregion

        #endregion

        #region CurrentEntity change tracking

        /// <summary>
        /// On an existing record, any property change stamps the edit time and the current user's
        /// login and name.
        /// </summary>
        void CurrentEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsNew)
            {
                CurrentEntity.DateEdit = DateTime.Now;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
            }
            //если изменилось любое из свойств адреса
            var result = new List<string> { "obl", "ron", "gor", "post_index", "street", "bld", "korp", "stroen", "vlad", "flat", "mkrn" };
            if (e.PropertyName != "addr_full" && e.PropertyName != "keyaddr" && result.Contains(e.PropertyName))
                ReacalcFullAddress();
        }

        /// <summary>
        /// Пересчитать полный адрес
        /// </summary>
        private void ReacalcFullAddress()
        {
            // The rebuilt string overwrites addr_full, including any text typed into that field by
            // hand.
            var summStr = AddressesFacade.GetFullAddrStr(CurrentEntity);
            CurrentEntity.addr_full = summStr;
        }

        #endregion

    }
}
