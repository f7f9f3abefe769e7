/*
 * Edits mgo_kxo records, either one at a time or several at once, and supplies the lookup lists
 * that the editor binds to. SetCurrentEntity must run first. It hooks the record's change handler,
 * decides whether this is a creation, fills defaults for a new record and keeps the selected
 * organization's address in uladresf, and only then starts change tracking. On save, a single
 * record is checked against today's date and stored. When it was created here, an address record
 * is derived from uladresf. Then the facades recalculate flags for the record and its
 * organization, the parent table is refreshed, and the base save runs last.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Facade;
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Threading;
using System.Collections.ObjectModel;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    public class EditWeaponRoomsViewModel : EditorBaseViewModel<mgo_kxo>
    {
        #region Входные свойства

        /// <summary>
        /// Compares the program type on each read, so nothing is cached.
        /// </summary>
        public bool IsBellatorProgram
        {
            get
            {
                return ProgramContext.ProgramType == ProgramTypes.Bellator;
            }
        }

        #endregion

        #region Выходные свойства

        #region Справочники

        /// <summary>
        /// Builds a new list on each read from the non-archived entries of dictionary 7035.
        /// </summary>
        public List<mgo_slov> SlovStatus
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7035).ToList();
            }
        }

        /// <summary>
        /// Works the same way as SlovStatus, but for dictionary 7043.
        /// </summary>
        public List<mgo_slov> SlovTipKxo
        {
            get
            {
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7043).ToList();
            }
        }

        #region Регион

        /// <summary>
        /// Filled from mgo_slovkodregion on the first read only, with the code as text in rdesc and
        /// the name in rdescf. Later reads return the same list.
        /// </summary>
        public List<mgo_slov> SlovRegion
        {
            get
            {
                if (_slovRegion == null)
                {
                    var query = from u in _context.mgo_slovkodregion
                                select u;
                    _slovRegion = new List<mgo_slov>();
                    foreach (var item in query)
                    {
                        _slovRegion.Add(new mgo_slov { rdesc = item.kodregion.ToString(), rdescf = item.nameregion });
                    }
                }
                return _slovRegion;
            }
        }

        private List<mgo_slov> _slovRegion = null;

        #endregion

        #region Округ

        /// <summary>
        /// Cached after the first read. Rows without UidUvd are dropped and the rest are sorted by
        /// namekrat in the query. The projection runs after AsEnumerable, so the ToString call and
        /// the mgo_slov construction happen in memory.
        /// </summary>
        public List<mgo_slov> SlovOlrrCode
        {
            get
            {
                if (_slovOlrrCode == null)
                {
                    _slovOlrrCode = _context.mgo_slovkodolrr
                        .Where(u => u.UidUvd != null)
                        .OrderBy(u => u.namekrat)
                        .AsEnumerable()
                        .Select(u => new mgo_slov { rdesc = u.UidUvd.ToString(), rdescf = u.okrug })
                        .ToList();
                }
                return _slovOlrrCode;
            }
        }

        private List<mgo_slov> _slovOlrrCode = null;

        #endregion

        #endregion

        #region Режим добавления

        /// <summary>
        /// Set by SetCurrentEntity to true when no keys were selected. It raises PropertyChanged
        /// only when the value actually changes.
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
        /// The <see cref="IsCreation" /> property's name.
        /// </summary>
        public const string IsCreationPropertyName = "IsCreation";

        private bool _isCreation = true;

        #endregion        

        #region Адрес КХО

        /// <summary>
        /// Sets and gets the AdresKXO property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public mgo_address AdresKXO
        {
            get
            {
                return _adresKXO;
            }

            set
            {
                if (_adresKXO == value)
                {
                    return;
                }

                var oldValue = _adresKXO;
                _adresKXO = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(AdresKXOPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="AdresKXO" /> property's name.
        /// </summary>
        public const string AdresKXOPropertyName = "AdresKXO";

        /// <summary>
        /// Starts as an empty address and is replaced by uladresf when a new record with a found
        /// organization address is saved.
        /// </summary>
        private mgo_address _adresKXO = new mgo_address();

        #endregion

        #endregion


        private BellatorContext _context;

        private IAddressesRepository _addrRepos;
        private IOrganizationsRepository _orgsRepos;
        /// <summary>
        /// The organization's active address found in SetCurrentEntity. It stays null when no
        /// organization was selected or none matched.
        /// </summary>
        private mgo_address uladresf;

        public EditWeaponRoomsViewModel(IWeaponRoomsRepository repository, IAddressesRepository addrRepos, IOrganizationsRepository orgsRepos, BellatorContext context)
            : base(repository)
        {
            _context = context;
            _addrRepos = addrRepos;
            _orgsRepos = orgsRepos;
        }

        /// <summary>
        /// For existing records only, every property change stamps the edit time, the login and the
        /// user's name. A new record keeps the values set in SetCurrentEntity.
        /// </summary>
        void CurrentEntity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!IsNew)
            {
                CurrentEntity.DateEdit = DateTime.Now;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
            }
        }

        /// <summary>
        /// In multiple edit, saving needs at least one changed property. A single record needs a
        /// status, a non-empty name and a dateot whose text is not empty.
        /// </summary>
        protected override bool CanExecuteSaveCommandMethod()
        {
            if (base.CanExecuteSaveCommandMethod())
            {
                if (IsMultipleEdit)
                    return ChangedProperties.Count > 0;
                else
                    return CurrentEntity.pr_status != null &&
                           !string.IsNullOrEmpty(CurrentEntity.kxo_name) &&
                           !string.IsNullOrEmpty(CurrentEntity.dateot.ToString());
            }
            return false;
        }

        protected override void SaveCommandMethod()
        {
            // Сохранение изменений, множественное редактирование
            if (IsMultipleEdit)
            {
                // Returns before the date checks, the address creation, the flag recalculation and
                // base.SaveCommandMethod, so UpdateMultipleEntities alone handles multiple edit.
                UpdateMultipleEntities();
                return;
            }

            // Это выполняется только при одиночном редактировании

            //Получить текущую дату
            var curDate = DateTime.Today;
            //Дата начала действия статуса не позже текущей
            if (CurrentEntity.dateot > curDate) { ((App)App.Current).WndManager.ShowWarningMessage(@"""Дата начала"" не может быть больше текущей."); return; };
            //Дата выдачи ПБ не позже текущей
            if (CurrentEntity.PrSafetyDate > curDate) { ((App)App.Current).WndManager.ShowWarningMessage(@"""Дата выдачи ПБ"" не может быть больше текущей."); return; };

            // Создаем новый адрес кхо
            if (IsCreation)
            {
                // Добавляем или обновляем данные в базе
                Repository.AddOrUpdateEntity(CurrentEntity);

                // Runs after the record is passed to the repository. For example, if no address of
                // tip 2 or 3 with pr_status 1 was found for the organization, no address record is
                // written.
                if (uladresf != null)
                {
                    // The organization's address object becomes AdresKXO. Its key and parent
                    // fields are then overwritten so that it points to this record through UidKxo
                    // and the parent type derived from the record.
                    AdresKXO = uladresf;
                    AdresKXO.UidAddr = Guid.Empty;
                    AdresKXO.ParentUid = CurrentEntity.UidKxo; //ссылка на родителя
                    AdresKXO.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(CurrentEntity); //тип записи
                    AdresKXO.pr_status = 1;
                    AdresKXO.tip = 6; //расположения комнаты хранения оружия
                    AdresKXO.dateot = DateTime.Today;
                    AdresKXO.DateAdd = DateTime.Now;
                    AdresKXO.ProgType = (short)ProgramContext.ProgramType;
                    AdresKXO.inspector = ProgramContext.CurrentUser.login;
                    AdresKXO.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
                    _addrRepos.AddOrUpdateEntity(AdresKXO);
                }
            }

            // Деактивируем все остальные кхо в документе и текущий присваиваем метку используется
            if (CurrentEntity.pr_status == 2)
            {
                // New records get pr_status 2 in SetCurrentEntity, so every creation passes
                // through here.
                ChangeStatusToUsing(new ObservableCollection<mgo_kxo> { CurrentEntity });
            }

            // Пересчет признаков
            var FlagRecalcService = InjectionKernelHelper.Get<WeaponRoomsFacade>();
            var entities = new List<mgo_kxo> { CurrentEntity };
            // Recalculates flags for this one record only, with no logger.
            FlagRecalcService.RecalcFlagForKxo<mgo_kxo>(entities, null);

            // Пересчет признаков и параметров для Юр-Лиц
            var orgsFacade = InjectionKernelHelper.Get<OrganizationsFacade>();
            // Posts each progress message to the UI thread through DispatcherHelper before it sets
            // the main window title.
            Action<string> log = message => //лямбда-выражение
            {
                // Отображение лога в заголовке
                DispatcherHelper
                    .CheckBeginInvokeOnUI(() => ((App)App.Current).WndManager.SetMainTitle(message));
            };
            // The query is deferred and runs at ToList below. If no organization matches UidUl,
            // RecalcWithGunFlag receives an empty list.
            var orgs = _orgsRepos.Entities.Where(k => k.UidUl == this.CurrentEntity.UidUl);
            if (orgs != null)
            {
                orgsFacade.RecalcWithGunFlag<mgo_ul>(orgs.ToList(), log);

                // Refreshes the parent after the recalculation and before base.SaveCommandMethod
                // stores the changes.
                RefreshParentTable();
            }
            // Сохраняем все в базе
            base.SaveCommandMethod();
        }

        #region Определение события в главной таблице Главный список объектов - mgo_kxo

        /// <summary>
        /// Does nothing when the parent view model does not implement ISelectorable.
        /// </summary>
        private void RefreshParentTable()
        {
            var selector = ParentVm as Details.ISelectorable;
            if (selector != null) selector.RefreshParentVm();
        }

        #endregion

        /// <summary>
        /// Calls the base first so that CurrentEntity exists before it is hooked and filled.
        /// Tracking starts last, after the defaults below have been set.
        /// </summary>
        public override void SetCurrentEntity(List<mgo_kxo> selectedKeys, object parentVm)
        {
            base.SetCurrentEntity(selectedKeys, parentVm);
            CurrentEntity.PropertyChanged += CurrentEntity_PropertyChanged;
            IsCreation = selectedKeys.Count == 0;
            var locator = parentVm as Details.WeaponRoomsViewModel;
            if (selectedKeys.Count == 0)
            {
                // Добавление новой комнаты хранения оружия
                CurrentEntity.DateAdd = DateTime.Now;
                CurrentEntity.ProgType = (short)ProgramContext.ProgramType;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();

                // Устанавливаем статус документа - основной
                CurrentEntity.pr_status = 2;

                // Закрепляем кхо за выбранной организацией
                if (Mode == DocsTableTypes.Bellator)
                {
                    // With no selected organization, UidUl, dateot and kxo_name stay unset.
                    // CanExecuteSaveCommandMethod then blocks saving until the user fills in the
                    // name and dateot.
                    if (ViewModelLocator.OrganizationsStatic.SelectedEntity != null)
                    {
                        CurrentEntity.UidUl = ViewModelLocator.OrganizationsStatic.SelectedEntity.UidUl;
                        CurrentEntity.dateot = DateTime.Today;

                        // Takes the first active address of tip 2 or 3 that belongs to the
                        // organization. When both exist, the source order decides which one is
                        // used.
                        uladresf = _addrRepos.Entities
                            .FirstOrDefault(s => s.ParentUid == CurrentEntity.UidUl && (s.tip == 2 || s.tip == 3) && s.pr_status == 1);

                        if (uladresf != null)
                        {
                            // Prefills the name with the full address text, which the user can
                            // still edit.
                            CurrentEntity.kxo_name = uladresf.addr_full;
                        }
                        // The room type comes from SelectedNewWeapRoomType on the parent
                        // WeaponRoomsViewModel.
                        CurrentEntity.pr_kxo = locator.SelectedNewWeapRoomType;
                        CurrentEntity.PrNoBase = false;
                        CurrentEntity.PrSafety = false;
                    }
                }
            }
            // Теперь отслеживаем изменения
            StartTrackPropertiesChanges();
        }
    }
}
