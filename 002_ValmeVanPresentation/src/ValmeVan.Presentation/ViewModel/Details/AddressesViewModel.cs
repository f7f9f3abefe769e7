/*
 * Shows and edits the address entries of one parent record, and offers commands to create, delete,
 * print, change the status of and check those entries. ApplyFilter narrows the repository's full
 * query to ParentKey, and the create, delete, status and print overrides run the base details
 * model first and then do their own follow-up. After a delete or status change, employees keyed by
 * the address's ParentUid get their gun flag recalculated and the parent view model is refreshed.
 * Lookup lists for bindings are built on first read and cached for the life of the instance.
 * ParentKey and ParentObject must be set before filtering or creating.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Models.Enums;
using GalaSoft.MvvmLight.Command;
using Ninject;
using ValmeVan.Domain.Services.Contracts;
using ValmeVan.Domain.Helpers;
using ValmeVan.Presentation.Services.Contracts;
using ValmeVan.Domain.Repository;
using System.Windows;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Services.Printing;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;

namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Модель адресов
    /// </summary>
    public class AddressesViewModel : DetailsBaseViewModel<mgo_address>
    {


        #region Методы и свойства
        /// <summary>
        /// Сервис печати отчетов
        /// </summary>
        static IAdresPrintService _adresPrintService;
        IOrganizationsRepository _orgRepos;
        IAddressesRepository _addrRepos;
        IDocumentsRepository _docRepos;
        IMainDictionary _dicRepos;
        IUvdRepository _uvdRepos;
        IEmployeesRepository _kliRepos;
        IWorkersRepository _workRepos;
        IWeaponRoomsRepository _kxoRepos;
        IFoundersRepository _uchRepos;
        ISecuredObjectsRepository _objRepos;
        IAddressesRepository _adresRepos;
        
        /// <summary>
        /// Ключ родительской сущности
        /// </summary>
        public Guid ParentKey { get; set; }
        public object ParentObject { get; set; }
        /// <summary>
        /// Exposes the last injected addresses repository, which is a separate constructor argument
        /// from the one handed to the base model.
        /// </summary>
        public IAddressesRepository AdresRepos
        {
            get { return _adresRepos; }
            set { _adresRepos = value; }
        }

        List<mgo_slov> _slovTipAdres;
        /// <summary>
        /// Словарь типов адресов
        /// </summary>
        public List<mgo_slov> SlovTipAdres
        {
            get
            {
                // Built on first read from MainDict entries with nomsl 7021 and kept afterwards,
                // so later dictionary changes are not seen by this instance.
                return _slovTipAdres ?? (_slovTipAdres = MainDict.Entities.Where(r => r.nomsl == 7021).ToList());
            }
        }

        List<mgo_slov> _slovStatus;
        /// <summary>
        /// Словарь статусов адресов
        /// </summary>
        public List<mgo_slov> SlovStatus
        {
            get
            {
                // Same lazy caching as the address type list, taking entries with nomsl 7035.
                return _slovStatus ?? (_slovStatus = MainDict.Entities.Where(r => r.nomsl == 7035).ToList());
            }
        }

        List<mgo_slov> _progTypes;
        /// <summary>
        /// Cловарь типов учета
        /// </summary>
        public List<mgo_slov> SlovProgTypes
        {
            get
            {
                // Same lazy caching, taking entries with nomsl 7053.
                return _progTypes ?? (_progTypes = MainDict.Entities.Where(r => r.nomsl == 7053).ToList());
            }
        }

        private List<mgo_slov> _slovInspectorAdd;
        /// <summary>
        /// Словарь с инспекторами, внесшими изменения в БД
        /// </summary>
        public List<mgo_slov> SlovInspectorAdd
        {
            get
            {
                if (_slovInspectorAdd == null)
                {
                    // Only workers with a non-null login are included. Each one becomes an entry
                    // whose rdesc holds the login and whose rdescf holds GetFamIO, so a binding
                    // can match on the login and display the name.
                    var work = _workRepos.Entities.Where(w => w.login != null);
                    var list = new List<mgo_slov>();
                    foreach (var worker in work)
                    {
                        list.Add(new mgo_slov() { rdesc = worker.login, rdescf = worker.GetFamIO() });
                    }

                    _slovInspectorAdd = list;
                }
                return _slovInspectorAdd; 
            }
        }

        private List<mgo_slov> _slovKodKat;
        /// <summary>
        /// Словарь с категариями адресов
        /// </summary>
        public List<mgo_slov> SlovKodKat
        {
            get
            {
                // Same lazy caching, taking entries with nomsl 7034.
                return _slovKodKat ?? (_slovKodKat = MainDict.Entities.Where(r => r.nomsl == 7034).ToList());
            }
        }
        #endregion


        /// <summary>
        /// Создаёт новую модель адресов
        /// </summary>
        public AddressesViewModel(
            IOrganizationsRepository orgRepos,
            IAddressesRepository addrRepos,
            IDocumentsRepository docRepos,
            IMainDictionary dicRepos,
            IUvdRepository uvdRepos,
            IEmployeesRepository kliRepos,
            IWorkersRepository workRepos,
            IAdresPrintService adresPrintService,
            IWeaponRoomsRepository kxoRepos,
            IFoundersRepository uchRepos,
            ISecuredObjectsRepository objRepos,
            IAddressesRepository adresRepos)
            : base( addrRepos )
        {
            _adresPrintService = adresPrintService;
            _orgRepos = orgRepos;
            _addrRepos = addrRepos;
            _docRepos = docRepos;
            _dicRepos = dicRepos;
            _uvdRepos = uvdRepos;
            _kliRepos = kliRepos;
            _workRepos = workRepos;
            _kxoRepos = kxoRepos;
            _uchRepos = uchRepos;
            _objRepos = objRepos;
            _adresRepos = adresRepos;
            // Runs only after the user confirms the question dialog. The facade is resolved from
            // the injection kernel on each run rather than injected.
            CheckDataFromChopCommand = new RelayCommand<ObservableCollection<mgo_address>>(
                items =>
                {
                    if (((App)Application.Current).WndManager.ShowQuestionMessage("Подтверждение проверки адресов. Продолжить?"))
                    {
                        var facade = InjectionKernelHelper.Get<AddressesFacade>();
                        // Only items with ProgType 1 are passed to the facade. If a selection has
                        // none, the facade receives an empty list and the info message is still
                        // shown.
                        var itemResult = items.Where( i => i.ProgType == 1 );
                        facade.CheckDataFromChop(itemResult.ToList());
                        ((App)Application.Current).WndManager.ShowInfoMessage("Информация проверена.");
                        // Reloads the parent's addresses so that changes made by the facade appear
                        // in the list.
                        ApplyFilter(true, false);
                    }
                },
                items => ProgramContext.ProgramType == ProgramTypes.DPP
             && ProgramContext.CurrentUser.can_full && !ProgramContext.CurrentUser.IsAdmin && ProgramContext.HaveLicense 
             && items != null && items.Count > 0
                );
        }

        public RelayCommand<ObservableCollection<mgo_address>> CheckDataFromChopCommand { get; protected set; }

        /// <summary>
        /// Адреса родителя (ParentKey и ParentObject задает WindowsManager.ShowChildDetails)
        /// </summary>
        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            // Применим фильтр по главному полю
            base.ApplyFilter(false);

            // EntityItems becomes a new collection holding only the rows that
            // ParentRowsQuery.Addresses links to ParentKey within AllEntitiesQuery.
            EntityItems = new ObservableCollection<mgo_address>(ParentRowsQuery.Addresses(AllEntitiesQuery, ParentKey));
        }

        /// <summary>
        /// Печать адреса
        /// </summary>
        public override mgo_shablons PrintCommandExecute()
        {
            var tmpl = base.PrintCommandExecute();

            if( tmpl != null)
            {
                // Only template types 1 to 6 are printed here with the selected address. Any other
                // type, or a null template, returns with nothing printed by this override.
                switch (tmpl.tipshablon)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        _adresPrintService.DocPrint(SelectedEntity, tmpl);
                        break;
                    default:
                        break;
                }
            }
            return tmpl;
        }

        /// <summary>
        /// Переопределяем метод создания новой записи т.к. необходимо добавить "тонкий" слой для избавления от лишнего вопроса
        /// </summary>
        public override void CreateItem(int mode)
        {
            // The dialog receives the entity type name of ParentObject, so ParentObject must be
            // set. A null result means the user cancelled, and nothing is created.
            var typeAdr = ((App)Application.Current).WndManager.ShowSelectCreateAddrDialog(ParentObject.GetEntityType().Name);
            if( typeAdr != null )
            {
                // The chosen valsl is stored before the base creation runs, so it is already set
                // when the new record is made.
                SelectedNewAddrType = typeAdr.valsl;
                base.CreateItem(mode);
            }
        }

        /// <summary>
        /// Определяет новый тип адреса
        /// </summary>
        public short SelectedNewAddrType { get; set;}

        public override void DeleteEntity()
        {
            // The parent key is read before the base deletion, so the employee lookup below uses
            // the ParentUid of the entry being deleted.
            var keyaddr = SelectedEntity.ParentUid;
            base.DeleteEntity();
            var facade = InjectionKernelHelper.Get<EmployesFacade>();
            // Selects employees whose UidKli equals that key. The query can match none, and the
            // recalculation then gets an empty list.
            var kli = _kliRepos.Entities.Where(k => k.UidKli == keyaddr);
            facade.RecalcWithGunFlag<mgo_kli>(kli.ToList(), null);
            RefreshParentVm();
        }

        public override string StatusCommandExecute(ObservableCollection<mgo_address> items)
        {
            var logAll = "";
            // Taken from SelectedEntity, not from the passed items, so only the selected address's
            // parent is recalculated even when several items change status.
            var keyaddress = SelectedEntity.ParentUid;
            logAll += base.StatusCommandExecute(items);
            var facade = InjectionKernelHelper.Get<EmployesFacade>();
            // The query is materialised before the recalculation, then the parent view model is
            // refreshed. The base status log is returned unchanged.
            var kli = _kliRepos.Entities.Where(k => k.UidKli == keyaddress).ToList();
            facade.RecalcWithGunFlag<mgo_kli>(kli, null);
            RefreshParentVm();
            return logAll;
        }
    }
}
