using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.Printing;
using ValmeVan.Presentation.Services;

namespace ValmeVan.Presentation.ViewModel.Details
{
    /// <summary>
    /// Подразделения ЛРР (mgo_uvd). Выбранное подразделение - текущее для остальных вкладок
    /// </summary>
    public class BellatorDivisionsViewModel : DetailsBaseViewModel<mgo_uvd>, IDetailsWithKey
    {
        private static IBellatorPrintService _bellatorPrintService;
        private RelayCommand _uploadBellatorToGuvdCommand;

        public Guid CurrentKey
        {
            get { return SelectedEntity != null ? SelectedEntity.UidUvd : Guid.Empty; }
        }

        public BellatorDivisionsViewModel(IUvdRepository repository, IBellatorPrintService bellatorPrintService)
            : base(repository)
        {
            _bellatorPrintService = bellatorPrintService;
        }

        public override void ApplyFilter(bool filterAll = true, bool filterByFields = false)
        {
            base.ApplyFilter(false);

            var query = AllEntitiesQuery.Where(i => i.UidUvd != Guid.Empty);

            if (filterByFields)
            {
                if (!string.IsNullOrWhiteSpace(MainFilter.region))
                    query = query.Where(i => i.region == MainFilter.region);
                if (!string.IsNullOrWhiteSpace(MainFilter.name_uvd))
                    query = query.Where(i => i.name_uvd.Contains(MainFilter.name_uvd));
            }

            EntityItems = new ObservableCollection<mgo_uvd>(query.OrderBy(i => i.name_uvd));
        }

        public override void SelectedEntityChanged()
        {
            base.SelectedEntityChanged();
            if (SelectedEntity != null)
            {
                ((App)Application.Current).CurrentUvd = SelectedEntity;
                DispatcherHelper.CheckBeginInvokeOnUI(() => ((App)Application.Current).RefreshMainWindowTitle(typeof(mgo_uvd).Name));
            }
        }

        public override mgo_shablons PrintCommandExecute()
        {
            var shablon = base.PrintCommandExecute();
            if (shablon != null)
            {
                switch (shablon.tipshablon)
                {
                    // отчеты подразделения за период
                    case 7:
                    case 15:
                    case 17:
                        {
                            var period = WndManager.ShowSelectPeriodDialog();
                            if (period != null && period.IsConfirmed)
                                _bellatorPrintService.DocPrint(SelectedEntity, shablon, period.DateBegin, period.DateEnd);
                            break;
                        }
                    // отчеты по выбранным подразделениям
                    case 1:
                    case 23:
                        _bellatorPrintService.DocsPrint(SelectedEntities.ToList(), shablon);
                        break;
                    // отчеты по выбранным подразделениям за период
                    case 2:
                    case 20:
                    case 22:
                        {
                            var period = WndManager.ShowSelectPeriodDialog();
                            if (period != null && period.IsConfirmed)
                                _bellatorPrintService.DocsPrintPeriod(SelectedEntities.ToList(), shablon, period.DateBegin, period.DateEnd);
                            break;
                        }
                }
            }
            return shablon;
        }

        /// <summary>
        /// Выгрузить выбранные подразделения в ГУВД; срок использования - из диалога выбора даты
        /// </summary>
        public RelayCommand UploadBellatorToGuvdCommand =>
            _uploadBellatorToGuvdCommand ?? (_uploadBellatorToGuvdCommand = new RelayCommand(UploadBellatorToGuvd, () => SelectedEntity != null));

        private void UploadBellatorToGuvd()
        {
            var termOfUse = WndManager.ShowSelectDateDialog();
            if (!termOfUse.OkResult)
                return;
            Action<string> logAction = log => DispatcherHelper.CheckBeginInvokeOnUI(() => this.WndManager.SetMainTitle(log));
            var uvds = SelectedEntities.Select(u => u.UidUvd).ToArray();
            ViewModelLocator.MainStatic.IsBusy = true;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (s, e) => ExchangeService.UploadBellatorToGuvd(uvds, DatabaseHelper.DbAddress, DatabaseHelper.DbPort, termOfUse.Date, logAction);
            bw.RunWorkerCompleted += (s, e) =>
            {
                ViewModelLocator.MainStatic.IsBusy = false;
                if (e.Error != null)
                {
                    throw e.Error;
                }
                this.WndManager.ShowInfoMessage("Выгрузка окончена.");
            };
            bw.RunWorkerAsync();
        }
    }
}
