using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.Printing;

namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Сотрудники (mgo_kli): сотрудники текущей организации или сотрудники, включенные в документ
    /// </summary>
    public class EmployeesViewModel : DetailsBaseViewModel<mgo_kli>, IDetailsWithKey
    {
        private static IEmployeesPrintService _kliPrintService;

        private IEmployeesRepository _kliRepos;
        private IDkDocumentsRepository _dkRepos;
        private IWeaponsRepository _weapRepos;
        private bool _isGroupView;

        /// <summary>
        /// Репозиторий организаций
        /// </summary>
        public IOrganizationsRepository OrgRepos { get; private set; }

        /// <summary>
        /// Документ, сотрудники которого показываются
        /// </summary>
        public Guid ParentDocId { get; set; }

        /// <summary>
        /// Тип организации документа
        /// </summary>
        public short TipOrg { get; set; }

        public Guid CurrentKey
        {
            get { return SelectedEntity != null ? SelectedEntity.UidKli : Guid.Empty; }
        }

        public EmployeesViewModel(IEmployeesRepository repository,
                                  IOrganizationsRepository orgRepos,
                                  IDkDocumentsRepository dkRepos,
                                  IWeaponsRepository weapRepos,
                                  IEmployeesPrintService kliPrintService)
            : base(repository)
        {
            _kliRepos = repository;
            OrgRepos = orgRepos;
            _dkRepos = dkRepos;
            _weapRepos = weapRepos;
            _kliPrintService = kliPrintService;
        }

        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            _isGroupView = false;
            base.ApplyFilter(false);

            var query = AllEntitiesQuery;

            if (IsParentView)
            {
                if (!ViewModelLocator.TabsStatic.AllDatabaseModeOn)
                {
                    var org = ((App)Application.Current).CurrentOrganization;
                    if (org != null)
                    {
                        var uidUl = org.UidUl;
                        query = query.Where(i => i.UidUl == uidUl);
                    }
                    else
                    {
                        query = query.Where(i => i == null);
                    }
                }
                else if (!filterByFields)
                {
                    // Режим всей базы: без фильтров по полям данные не выводятся
                    query = query.Where(i => i == null);
                }
            }
            else if (ParentDocId != Guid.Empty)
            {
                // сотрудники документа
                _isGroupView = true;
                query = _kliRepos.GetClientsForDocument(ParentDocId);
            }
            else
            {
                query = query.Where(i => i == null);
            }

            if (filterByFields)
            {
                if (!string.IsNullOrWhiteSpace(MainFilter.f))
                    query = query.Where(i => i.f.StartsWith(MainFilter.f));
                if (!string.IsNullOrWhiteSpace(MainFilter.i))
                    query = query.Where(i => i.i.StartsWith(MainFilter.i));
                if (!string.IsNullOrWhiteSpace(MainFilter.o))
                    query = query.Where(i => i.o.StartsWith(MainFilter.o));
                if (MainFilter.kodkat.GetValueOrDefault() != 0)
                    query = query.Where(i => i.kodkat == MainFilter.kodkat);
            }

            switch (SelectedSelectorTag)
            {
                case "FirstSelectedTag":
                    // действующие
                    query = query.Where(i => i.pr_status == 1);
                    break;
                case "DataGrid_Registration":
                    query = query.Where(i => i.pr_status == 2);
                    break;
                case "DataGrid_Arc":
                    query = query.Where(i => i.pr_status == 3);
                    break;
            }

            EntityItems = new ObservableCollection<mgo_kli>(query.OrderBy(i => i.f).ThenBy(i => i.i).ThenBy(i => i.o));
        }

        /// <summary>
        /// Удаление: из документа - только связь сотрудника с документом
        /// </summary>
        public override void DeleteEntity()
        {
            if (_isGroupView)
            {
                var res = _dkRepos.DeleteByDocumentIdAndEmployeeKey(ParentDocId, SelectedEntity.UidKli);
                if (string.IsNullOrEmpty(res))
                    ApplyFilter();
                else
                    ((App)Application.Current).WndManager.ShowWarningMessage(res);
            }
            else
            {
                base.DeleteEntity();
            }
        }

        public override bool CanCreateItem(bool allowCreateForAdmin)
        {
            return base.CanCreateItem(allowCreateForAdmin) && IsParentView;
        }

        public override mgo_shablons PrintCommandExecute()
        {
            var shablon = base.PrintCommandExecute();
            if (shablon != null)
            {
                var kli = SelectedEntity;
                switch (shablon.tipshablon)
                {
                    // списки сотрудников организации
                    case 11:
                    case 12:
                    case 21:
                    case 22:
                    case 25:
                        var org = OrgRepos.Entities.FirstOrDefault(o => o.UidUl == kli.UidUl);
                        if (org != null)
                            _kliPrintService.DocPrint(org, shablon, SelectedEntities.ToList());
                        break;
                    // документ сотрудника на единицу оружия организации
                    case 10:
                        var guns = _weapRepos.Entities
                            .Where(g => g.mgo_kxo.UidUl == kli.UidUl && g.sostor == 0 && g.code_gun > 23)
                            .OrderBy(g => g.orname)
                            .ToList()
                            .ToDictionary(g => g.orname + " " + g.orseria + " №" + g.ornomer, g => (object)g);
                        var gun = WndManager.ShowHintDialog(guns, "Выберите оружие") as mgo_kxo_or;
                        if (gun != null)
                            _kliPrintService.DocPrintKliOr(kli, shablon, gun);
                        break;
                    default:
                        _kliPrintService.DocPrintKli(kli, shablon);
                        break;
                }
            }
            return shablon;
        }
    }
}
