using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.Printing;
using ValmeVan.Presentation.Services;
using ValmeVan.Presentation.UserControls;

namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Организации (mgo_ul). Выбранная организация - текущая для остальных вкладок
    /// </summary>
    public class OrganizationsViewModel : DetailsBaseViewModel<mgo_ul>, IDetailsWithKey
    {
        private static IOrganizationPrintService _orgPrintService;
        private RelayCommand _uploadChopFullCommand;
        private RelayCommand _uploadChopChangesCommand;

        /// <summary>
        /// Организация, к которой переходим (из редактора): показывается и выбирается при следующем обновлении списка
        /// </summary>
        public Guid PreselectedKeyOrg { get; set; }

        public Guid CurrentKey
        {
            get { return SelectedEntity != null ? SelectedEntity.UidUl : Guid.Empty; }
        }

        private IUvdRepository _uvdRepos;
        private List<mgo_slov> _slovAO;
        private static List<mgo_slov> _slovTipOrg;

        /// <summary>
        /// Подразделения (расширенный поиск)
        /// </summary>
        public List<mgo_slov> SlovAO
        {
            get
            {
                if (_slovAO == null)
                {
                    var uvd = _uvdRepos.Entities.Where(w => w.UidUvd != Guid.Empty).OrderBy(w => w.name_ao);
                    var slAo = new List<mgo_slov>();
                    foreach (var u in uvd)
                        slAo.Add(new mgo_slov { rdesc = u.UidUvd.ToString(), rdescf = u.name_ao });
                    _slovAO = slAo;
                }
                return _slovAO;
            }
        }

        /// <summary>
        /// Типы организаций (расширенный поиск)
        /// </summary>
        public List<mgo_slov> SlovTipOrg
        {
            get
            {
                return _slovTipOrg ??
                       (_slovTipOrg = MainDict.Entities.OrderBy(o => o.rdesc).Where(r => r.arc == false && r.nomsl == 7027).ToList());
            }
        }

        public OrganizationsViewModel(IOrganizationsRepository repository, IOrganizationPrintService orgPrintService, IUvdRepository uvdRepos)
            : base(repository)
        {
            _orgPrintService = orgPrintService;
            _uvdRepos = uvdRepos;
        }

        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            base.ApplyFilter(false);

            var query = AllEntitiesQuery;

            if (PreselectedKeyOrg != Guid.Empty)
            {
                query = query.Where(i => i.UidUl == PreselectedKeyOrg);
            }
            else if (ViewModelLocator.TabsStatic.AllDatabaseModeOn && !filterByFields)
            {
                // Режим всей базы: без фильтров по полям данные не выводятся
                query = query.Where(i => i == null);
            }

            if (filterByFields)
            {
                if (!string.IsNullOrWhiteSpace(MainFilter.namekrat))
                    query = query.Where(i => i.namekrat.Contains(MainFilter.namekrat));
                if (!string.IsNullOrWhiteSpace(MainFilter.inn))
                    query = query.Where(i => i.inn.Contains(MainFilter.inn));
                if (!string.IsNullOrWhiteSpace(MainFilter.ogrn))
                    query = query.Where(i => i.ogrn.Contains(MainFilter.ogrn));
                if (!string.IsNullOrWhiteSpace(MainFilter.delo_num))
                    query = query.Where(i => i.delo_num.Contains(MainFilter.delo_num));
                if (AdvancedFilter.TipOrg.GetValueOrDefault() != 0)
                    query = query.Where(i => i.tiporg == AdvancedFilter.TipOrg);
                if (AdvancedFilter.UidUvd != Guid.Empty)
                    query = query.Where(i => i.UidUvd == AdvancedFilter.UidUvd);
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

            EntityItems = new ObservableCollection<mgo_ul>(query.OrderBy(i => i.namekrat));
        }

        /// <summary>
        /// Выбрать первую организацию списка (после перехода к организации - её)
        /// </summary>
        public void SelectFirstOrganization()
        {
            PreselectedKeyOrg = Guid.Empty;
            var first = EntityItems.FirstOrDefault();
            if (first != null)
            {
                SelectedEntities = new ObservableCollection<mgo_ul> { first };
                FocusedItem = first;
                Messenger.Default.Send(new NotificationMessage(this, typeof(DetailsBaseView), @"SetFocusOnRow"));
            }
        }

        public override void SelectedEntityChanged()
        {
            base.SelectedEntityChanged();
            ((App)Application.Current).CurrentOrganization = SelectedEntity;
            DispatcherHelper.CheckBeginInvokeOnUI(() => ((App)Application.Current).RefreshMainWindowTitle(typeof(mgo_ul).Name));
        }

        public override mgo_shablons PrintCommandExecute()
        {
            var shablon = base.PrintCommandExecute();
            if (shablon != null)
            {
                _orgPrintService.DocPrint(SelectedEntity, shablon);
            }
            return shablon;
        }

        /// <summary>
        /// Выгрузить выбранную организацию полностью
        /// </summary>
        public RelayCommand UploadChopFullCommand =>
            _uploadChopFullCommand ?? (_uploadChopFullCommand = new RelayCommand(() => UploadChop(0), () => SelectedEntity != null));

        /// <summary>
        /// Выгрузить изменения выбранной организации
        /// </summary>
        public RelayCommand UploadChopChangesCommand =>
            _uploadChopChangesCommand ?? (_uploadChopChangesCommand = new RelayCommand(() => UploadChop(1), () => SelectedEntity != null));

        private void UploadChop(uint uploadType)
        {
            Action<string> logAction = log => DispatcherHelper.CheckBeginInvokeOnUI(() => this.WndManager.SetMainTitle(log));
            var uidUl = SelectedEntity.UidUl;
            ViewModelLocator.MainStatic.IsBusy = true;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (s, e) => e.Result = ExchangeService.UploadChop(uidUl, DatabaseHelper.DbAddress, DatabaseHelper.DbPort, logAction, uploadType);
            bw.RunWorkerCompleted += (s, e) =>
            {
                ViewModelLocator.MainStatic.IsBusy = false;
                if (e.Error != null)
                {
                    throw e.Error;
                }
                this.WndManager.ShowInfoMessage("Выгрузка окончена: " + e.Result);
            };
            bw.RunWorkerAsync();
        }
    }
}
