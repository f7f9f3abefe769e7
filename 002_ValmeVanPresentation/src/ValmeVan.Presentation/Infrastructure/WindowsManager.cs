/*
 * Creates, shows and wires up the application's WPF windows, dialogs and message boxes for the
 * view models. Most dialog methods follow one pattern: build the window, record it in
 * CurrentActiveDialog, take its DataContext as the matching view model, fill that model, call
 * ShowDialog (which blocks until the window closes), then read the results back from the model.
 * ShowMainWindowAfterLogin and Relogin replace Application.Current.MainWindow, and after login the
 * new MainViewModel is kept in _mainWindow for title and notification calls. The notifications
 * service is resolved lazily from the injection kernel and started once after login for certain
 * program types. Main-content swaps post the view creation back to the UI dispatcher from a
 * short-lived worker thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Gui.Support;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Enums;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Models.HistoryDataForInspector;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.Notifications;
using ValmeVan.Presentation.ViewModel;
using ValmeVan.Presentation.ViewModel.Details;
using ValmeVan.Presentation.ViewModel.Editors;
using ValmeVan.Presentation.ViewModel.Editors.DocumentGroups;
using ValmeVan.Presentation.ViewModel.Selectors;
using ValmeVan.Presentation.Views;
using ValmeVan.Presentation.Views.Details;
using ValmeVan.Presentation.Views.Editors;
using ValmeVan.Presentation.Views.Selectors;
using ValmeVan.Presentation.Infrastructure.Utils;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;
using System.Windows.Forms;
using MessageBoxButtons = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;

namespace ValmeVan.Presentation.Infrastructure
{
    public class WindowsManager
    {
        /// <summary>
        /// View model of the current main window. It is null until ShowMainWindowAfterLogin runs,
        /// and SetMainTitle and ShowNotificationMessage do nothing while it is null. It is also
        /// handed as the thread argument to the Show...Async methods.
        /// </summary>
        private MainViewModel _mainWindow;
        private NotificationsInDbCheckService _notificationsService;

        /// <summary>
        /// Resolves the service from InjectionKernelHelper on first access and caches it. Every
        /// later caller, including StopNotifications and ShowNotificationsWindow, therefore gets
        /// the same instance, whether or not notifications were ever started.
        /// </summary>
        private NotificationsInDbCheckService NotificationsService
        {
            get
            {
                if (_notificationsService == null)
                {
                    _notificationsService = InjectionKernelHelper.Get<NotificationsInDbCheckService>();
                }
                return _notificationsService;
            }
        }

        /// <summary>
        /// Most dialog methods assign this just before ShowDialog. Nothing clears it when the
        /// window closes, so it keeps pointing at the last dialog shown. Only
        /// ShowInspectorHistoryQuestionsDialog restores the previous value afterwards.
        /// ShowDocPaymentDialog, ShowErrorDialog, ShowNotificationsWindow and the folder-load
        /// dialog do not assign it at all.
        /// </summary>
        public Window CurrentActiveDialog { get; set; }

        public WindowsManager()
        {
        }

        public void StopNotifications()
        {
            NotificationsService.Stop();
        }

        /// <summary>
        /// Picks the window to treat as active: the recorded dialog if there is one, otherwise the
        /// application's main window, otherwise null.
        /// </summary>
        private Window GetActiveWindow()
        {
            Window wnd = null;
            if (CurrentActiveDialog != null)
            {
                wnd = CurrentActiveDialog;
            }
            else if (Application.Current.MainWindow != null)
            {
                wnd = Application.Current.MainWindow;
            }
            return wnd;
        }

        /// <summary>
        /// Each message-box helper shows a modal box with a fixed caption and icon, and returns
        /// whether the box produced the result passed as its default.
        /// </summary>
        public bool ShowInfoMessage(string msg)
        {
            return MessageBox.Show(msg, "Информация...", MessageBoxButtons.OK, MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK) == MessageBoxResult.OK;
        }

        /// <summary>
        /// Returns true only when the user answers Yes; any other answer gives false.
        /// </summary>
        public bool ShowQuestionMessage(string msg)
        {
            return MessageBox.Show(msg, "Сообщение...", MessageBoxButtons.YesNo, MessageBoxImage.Question, System.Windows.MessageBoxResult.Yes) == MessageBoxResult.Yes;
        }

        public bool ShowWarningMessage(string msg)
        {
            return MessageBox.Show(msg, "Предупреждение...", MessageBoxButtons.OK, MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.OK) == MessageBoxResult.OK;
        }

        public bool ShowErrorMessage(string msg)
        {
            return MessageBox.Show(msg, "Ошибка...", MessageBoxButtons.OK, MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK) == MessageBoxResult.OK;
        }

        public MainViewModel MainVM
        {
            get { return _mainWindow; }
        }

        public void SetMainTitle(string title)
        {
            if (_mainWindow != null)
            {
                _mainWindow.MainTitle = title;
            }
        }

        /// <summary>
        /// The DataContext is read before Close so that a change-password view model can be cleaned
        /// up once its window is gone. Other dialog view models are left untouched, and the
        /// property still refers to the closed window afterwards.
        /// </summary>
        public void CloseCurrentActiveDialog()
        {
            if (CurrentActiveDialog != null)
            {
                ChangePasswordViewModel chVm = CurrentActiveDialog.DataContext as ChangePasswordViewModel;
                CurrentActiveDialog.Close();
                if (chVm != null)
                {
                    chVm.Cleanup();
                }
            }
        }

        public void ShowMainWindowAfterLogin()
        {
            // An empty or whitespace fingerprint triggers a warning that the license server is
            // unreachable and that functionality will be limited. CheckBeginInvokeOnUI runs the
            // call at once when already on the UI thread and queues it otherwise.
            if (string.IsNullOrWhiteSpace(KeyAlg.Fingerprint))
            {
                GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ((App)Application.Current).WndManager.ShowWarningMessage("Не доступен сервер лицензий. Порт 11890 на сервере должен быть открыт. Это ограничит функциональность программы.");
                });
            }
            // The new main window is shown and registered as Application.Current.MainWindow before
            // the old one is closed. This keeps at least one window open, and the closing window
            // is no longer the main one. Under WPF's last-window or main-window shutdown modes,
            // closing the old window first would end the application.
            Window wndOld = Application.Current.MainWindow;
            MainWindow wnd = new MainWindow();
            // _mainWindow must be set here, before the notification callback below is registered,
            // because the callback reads this field each time a message arrives.
            _mainWindow = wnd.DataContext as MainViewModel;
            wnd.Show();
            Application.Current.MainWindow = wnd;
            wndOld.Close();
            // нам эта вьюМодель больше не нужна, она хранит целую кучу данных
            ViewModelLocator.LoginStatic.Cleanup();

            // Notifications start only for AppChop2, or for AppEuvd when the database is not
            // regional. The inner if has no braces and is the whole body of the outer one, so
            // Initiated is tested only when the program-type check passes. On later calls the
            // service is already initiated and Init is skipped. The callback reads _mainWindow
            // when each message arrives, so it reaches whichever main view model was set last.
            if(ProgramContext.ProgramType == ProgramTypes.AppChop2 || (ProgramContext.ProgramType == ProgramTypes.AppEuvd && !DatabaseHelper.IsRegionalDb))
            if (!NotificationsService.Initiated)
            {
                NotificationsService.Init(msg =>
                {
                    _mainWindow.ShowNotification(msg);
                });
            }
        }

        public void ShowNotificationMessage(string msg)
        {
            if (_mainWindow != null)
            {
                _mainWindow.ShowNotification(msg);
            }
        }

        /// <summary>
        /// Clears all locator view models first, then swaps in a fresh login window, using the same
        /// show-then-close order as ShowMainWindowAfterLogin. _mainWindow keeps the old main view
        /// model until the next login replaces it.
        /// </summary>
        public void Relogin()
        {
            ViewModelLocator.Cleanup();

            Window wndOld = Application.Current.MainWindow;
            LoginWindow wnd = new LoginWindow(); 
            wnd.Show();
            Application.Current.MainWindow = wnd;
            wndOld.Close();
        }
        /// <summary>
        /// Sets the busy flag on the calling thread, then starts a new thread on every call that
        /// hands _mainWindow to ShowBellatorDivisionsViewAsync.
        /// </summary>
        public void ShowBellatorDivisionsView()
        {
            ViewModelLocator.MainStatic.IsBusy = true;
            Thread workThread = new Thread(ShowBellatorDivisionsViewAsync);
            workThread.Start(_mainWindow);
        }
        /// <summary>
        /// Runs on the worker thread and expects a MainViewModel argument. After 300 ms it queues
        /// the view creation on the application dispatcher, because WPF controls must be created
        /// and assigned on the UI thread. The busy flag is cleared in the same queued action, after
        /// MainContent has been replaced.
        /// </summary>
        public static void ShowBellatorDivisionsViewAsync(object wnd)
        {
            Thread.Sleep(300);
            MainViewModel mainWindow = wnd as MainViewModel;

            Application.Current.Dispatcher.BeginInvoke(new System.Action(delegate
            {
                BellatorTabsView newView = new BellatorTabsView();
                mainWindow.MainContent = newView;
                ViewModelLocator.MainStatic.IsBusy = false;
            }));
        }
        /// <summary>
        /// Returns the dialog's view model, or null when the window's DataContext is not a
        /// SelectColumnsViewModel. The caller reads the user's choices from the model after
        /// ShowDialog returns.
        /// </summary>
        public SelectColumnsViewModel ShowSelectColumnsDialog(List<mgo_datagrid_column_data> items)
        {
            SelectColumnsWindow wnd = new SelectColumnsWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectColumnsViewModel;
            if (vm != null)
            {
                vm.Items = items;
            }
            wnd.ShowDialog();
            return vm;
            
        }
        /// <summary>
        /// Same shape as ShowSelectColumnsDialog. Because of the null-conditional call, a missing
        /// view model still shows the window and the method returns null.
        /// </summary>
        public SelectPeriodViewModel ShowSelectPeriodDialog()
        {
            SelectPeriodWindow wnd = new SelectPeriodWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectPeriodViewModel;
            vm?.SetData();
            wnd.ShowDialog();
            return vm;
        }
        public SelectFileForActionViewModel ShowSelectFileForActionDialog()
        {
            SelectFileForActionWindow wnd = new SelectFileForActionWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectFileForActionViewModel;
            vm?.SetData();
            wnd.ShowDialog();
            return vm;
        }

        public void ShowInspectorHistoryQuestionsDialog(HistoryDataForInspector data)
        {
            // CurrentActiveDialog is saved here and restored after the modal call, so once this
            // window closes the property again refers to the window that was active before.
            // Questions are listed ordered by TableName, and data must not be null.
            var oldDialog = CurrentActiveDialog;
            var wnd = new InspectorHistoryQuestionsWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as InspectorHistoryQuestionsViewModel;
            if (vm != null)
            {
                vm.Items = data.QuestionsForInspector.OrderBy(i=>i.TableName).ToList();
                vm.OrgName = data.OrgName;
            }
            wnd.ShowDialog();
            CurrentActiveDialog = oldDialog;
        }

        public void ShowChangePasswordDialog(mgo_workers user = null)
        {
            ChangePasswordWindow wnd = new ChangePasswordWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as ChangePasswordViewModel;
            // A null user means the dialog targets ProgramContext.CurrentUser.
            if (user == null)
            {
                vm.UserForPassword = ProgramContext.CurrentUser;
            }
            else
            {
                vm.UserForPassword = user;
            }
            wnd.ShowDialog();
        }
        public void ShowEditClientDialog(mgo_clients client)
        {
            EditClientWindow wnd = new EditClientWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as EditClientViewModel;
            // The client is handed to the view model before the window opens; the method returns
            // nothing.
            vm.SetData(client);
            wnd.ShowDialog();
        }
        /// <summary>
        /// The window opens only when SetItems produced at least one item and the view model
        /// reports MustShowDialog. With no items, an info message is shown instead. In every path
        /// the window is closed, and the method returns whatever SelectedItem the view model holds
        /// at that point, which may be null.
        /// </summary>
        public mgo_shablons ShowSelectPrintDocDialog(string tbName, short? tipDoc = null)
        {
            SelectPrintDocDialogWindow wnd = new SelectPrintDocDialogWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectPrintDocDialogViewModel;
            vm.SetItems(tbName, tipDoc);
            if (vm.Items.Count > 0)
            {
                if (vm.MustShowDialog)
                {
                    wnd.ShowDialog();
                }
            }
            else
            {
                ShowInfoMessage("Тут нечего печатать...");
            }
            wnd.Close();
            return vm.SelectedItem;
        }
        /// <summary>
        /// Returns the settings only if the user confirmed the dialog; any other outcome gives
        /// null. ShowSelectAipsLoadSettingsDialog below works the same way with its own window and
        /// view model.
        /// </summary>
        public AipsOrujieData ShowSelectAipsOrujieUploadSettingsDialog()
        {
            SelectAipsOrujieUploadSettingsWindow wnd = new SelectAipsOrujieUploadSettingsWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectAipsOrujieUploadSettingsViewModel;
            vm.SetData();
            wnd.ShowDialog();
            if (vm.IsConfirmed)
            {
                return vm.AipsOrujieData;
            }
            return null;
        }

        public AipsOrujieData ShowSelectAipsLoadSettingsDialog()
        {
            SelectAipsLoadSettingsWindow wnd = new SelectAipsLoadSettingsWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectAipsLoadSettingsViewModel;
            vm.SetData();
            wnd.ShowDialog();
            if (vm.IsConfirmed)
            {
                return vm.AipsOrujieData;
            }
            return null;
        }
        public mgo_tip_oh ShowSelectSecuredObjTypeDialog(string searchQuery)
        {
            SelectSecuredObjTypeWindow wnd = new SelectSecuredObjTypeWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectSecuredObjTypeViewModel;
            // The searchQuery argument is replaced at once by the static LastSearchPattern, so the
            // list is filtered by the pattern remembered from the last time this dialog opened.
            // The pattern is written back only when the dialog was actually shown. With no items,
            // an info message appears and the remembered pattern stays as it was.
            searchQuery = SelectSecuredObjTypeViewModel.LastSearchPattern;
            vm.FillItems(searchQuery); 
            if (vm.Items.Count > 0)
            {
                wnd.ShowDialog();
                SelectSecuredObjTypeViewModel.LastSearchPattern = vm.SearchPattern;
            }
            else
            {
                ShowInfoMessage("Тут нечего создавать...");
            }
            wnd.Close();
            return vm.SelectedItem;
        }
        /// <summary>
        /// Returns the nested Value of the selected entry only when the user confirmed and an entry
        /// is selected; otherwise returns null.
        /// </summary>
        public Object ShowHintDialog(Dictionary<string, object> items, string header = "")
        {
            Object result = null;
            HintDialogWindow wnd = new HintDialogWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as HintDialogViewModel;
            vm.SetItems(items, header);
            wnd.ShowDialog();
            if (vm.IsOkResult && vm.SelectedItem != null)
            {
                result = vm.SelectedItem.Value.Value;
            }
            return result;
        }
        /// <summary>
        /// Follows the common selector pattern: fill the view model, open the window only if the
        /// list is not empty (otherwise show an info message), then close the window and return the
        /// selection, which may be null. The selectors below up to ShowSelectCreateWeaponRoomDialog
        /// do the same.
        /// </summary>
        public mgo_gun_code ShowSelectGunTypeDialog(int prKxo, string searchPattern)
        {
            SelectGunTypeWindow wnd = new SelectGunTypeWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectGunTypeViewModel;
            vm.FillItems(prKxo, searchPattern);
            if (vm.Items.Count > 0)
            {
                wnd.ShowDialog();
            }
            else
            {
                ShowInfoMessage("Тут нечего создавать...");
            }
            wnd.Close();
            return vm.SelectedItem;
        }
        public mgo_slov ShowSelectCreateDocDialog(string tbName, int? tipDoc = null, bool groupOperation = false)
        {
            SelectCreateDocDialogWindow wnd = new SelectCreateDocDialogWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectCreateDocDialogViewModel;
            // tipDoc and groupOperation are passed unchanged to SetItems, which builds the list
            // this dialog offers.
            vm.SetItems(tbName, tipDoc, groupOperation);
            if (vm.Items.Count > 0)
            {
                wnd.ShowDialog();
            }
            else
            {
                ShowInfoMessage("Тут нечего создавать...");
            }
            wnd.Close();
            return vm.SelectedItem;
        }
        
        public mgo_slov ShowSelectServiceTypeDialog()
        {
            SelectServiceTypeDialogWindow wnd = new SelectServiceTypeDialogWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectServiceTypeDialogViewModel;
            vm.SetItems();
            if (vm.Items.Count > 0)
            {
                wnd.ShowDialog();
            }
            else
            {
                ShowInfoMessage("Тут нечего создавать...");
            }
            wnd.Close();
            return vm.SelectedItem;
        }
        public mgo_doc ShowSelectDocumentsByType(short docType, Guid keyOrg, bool allDbMode)
        {
            SelectDocumentsByTypeWindow wnd = new SelectDocumentsByTypeWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectDocumentsByTypeViewModel;
            // The document type, organization key and allDbMode all go to SetItems; the dialog
            // opens only if that call leaves items in the list.
            vm.SetItems(docType, keyOrg, allDbMode);
            if (vm.Items.Count > 0)
            {
                wnd.ShowDialog();
            }
            else
            {
                ShowInfoMessage("Тут нечего создавать...");
            }
            wnd.Close();
            return vm.SelectedItem;
        }
        public mgo_slov ShowSelectCreateAddrDialog(string tbName)
        {
            SelectCreateAddrDialogWindow wnd = new SelectCreateAddrDialogWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectCreateAddrDialogViewModel;
            vm.SetItems(tbName);
            if (vm.Items.Count > 0)
            {
                wnd.ShowDialog();
            }
            else
            {
                ShowInfoMessage("Тут нечего создавать...");
            }
            wnd.Close();
            return vm.SelectedItem;
        }
        public mgo_slov ShowSelectCreateWeaponRoomDialog()
        {
            SelectCreateWeaponRoomDialogWindow wnd = new SelectCreateWeaponRoomDialogWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectCreateWeaponRoomDialogViewModel;
            vm.SetItems();
            if (vm.Items.Count > 0)
            {
                wnd.ShowDialog();
            }
            else
            {
                ShowInfoMessage("Тут нечего создавать...");
            }
            wnd.Close();
            return vm.SelectedItem;
        }
        public mgo_doc ShowDirectionForSaleDialog(Guid keyOrg)
        {
            mgo_doc result = null;
            DirectionForSaleDialogWindow wnd = new DirectionForSaleDialogWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as DirectionForSaleDialogViewModel;
            vm.FillDialog(keyOrg);
            wnd.ShowDialog();
            // DialogResult is compared with true, so a null or false result returns null. Only an
            // accepted dialog yields the view model's CurrentEntity.
            if (vm.DialogResult == true)
            {
                result = vm.CurrentEntity;
            }
            return result;
        }
        /// <summary>
        /// Unlike the other selectors, this dialog opens even when FillItems finds nothing, and the
        /// window is not closed explicitly afterwards.
        /// </summary>
        public mgo_region ShowSelectRegionDialog(string searchPattern = "")
        {
            SelectAddressWindow wnd = new SelectAddressWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectAddressViewModel;
            vm.FillItems(searchPattern);
            wnd.ShowDialog();
            return vm.SelectedItem;
        }

        /// <summary>
        /// Returns the view model itself rather than a single value, so the caller checks OkResult
        /// and reads the chosen data from it. The window is closed after ShowDialog returns. The
        /// next three methods have the same shape.
        /// </summary>
        public ChangeStatusViewModel ShowChangeStatusDialog(string tbName)
        {
            ChangeStatusWindow wnd = new ChangeStatusWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as ChangeStatusViewModel;
            vm.FillDialog(tbName);
            wnd.ShowDialog();
            var result = vm.OkResult;
            wnd.Close();
            return vm;
        }

        public SelectDateViewModel ShowSelectDateDialog(DateTime? preselectedDate = null)
        {
            SelectDateWindow wnd = new SelectDateWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectDateViewModel;
            vm.FillDialog(preselectedDate);
            wnd.ShowDialog();
            var result = vm.OkResult;
            wnd.Close();
            return vm;
        }

        public SelectRslaStatusViewModel ShowSelectRslaStatusDialog()
        {
            SelectRslaStatusWindow wnd = new SelectRslaStatusWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectRslaStatusViewModel;
            vm.FillDialog();
            wnd.ShowDialog();
            var result = vm.OkResult;
            wnd.Close();
            return vm;
        }

        public SelectDateAndNumberViewModel ShowSelectDateAndNumberDialog(DateTime? preselectedDate = null, string message = null)
        {
            SelectDateAndNumberWindow wnd = new SelectDateAndNumberWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as SelectDateAndNumberViewModel;
            vm.FillDialog(preselectedDate, message);
            wnd.ShowDialog();
            var result = vm.OkResult;
            wnd.Close();
            return vm;
        }

        /// <summary>
        /// Links the payment view model and the parent in both directions. When the parent exposes
        /// a key, the child is switched out of parent mode and filtered by that key and the
        /// parent's selected entity before the window opens. CurrentActiveDialog is not changed.
        /// </summary>
        public void ShowDocPaymentDialog(DetailsBaseViewModel<mgo_doc> parentVm)
        {
            var wnd = new DocPaymentView();
            var vm = wnd.DataContext as DocPaymentViewModel;
            vm.ParentVm = parentVm;
            parentVm.ChildVm = vm;
            if (parentVm is IDetailsWithKey)
            {
                vm.IsParentView = false;
                vm.ParentKey = (parentVm as IDetailsWithKey).CurrentKey;
                vm.ParentObject = parentVm.SelectedEntity;
                vm.ApplyFilter(true, false);
            }
            wnd.ShowDialog();
        }
        public void ShowTabsViewPart(Type partType)
        {
            // Same flow as ShowBellatorDivisionsView: the busy flag is set here and a new worker
            // thread receives _mainWindow.
            ViewModelLocator.MainStatic.IsBusy = true;
            Thread workThread = new Thread(ShowTabsViewPartAsync);
            workThread.Start(_mainWindow);
        }

        /// <summary>
        /// Counterpart of ShowBellatorDivisionsViewAsync. After 300 ms on the worker thread, it
        /// creates a TabsView on the dispatcher, puts it into MainContent and clears the busy flag
        /// there.
        /// </summary>
        public static void ShowTabsViewPartAsync(object wnd)
        {
            Thread.Sleep(300);
            MainViewModel mainWindow = wnd as MainViewModel;
            
            Application.Current.Dispatcher.BeginInvoke(new System.Action(delegate
            {
                TabsView newView = new TabsView();
                mainWindow.MainContent = newView;
                ViewModelLocator.MainStatic.IsBusy = false;
            }));
        }
        public void ShowAboutDialog()
        {
            AboutWindow wnd = new AboutWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as AboutViewModel;
            // SetData fills the about view model before the window opens.
            vm.SetData();
            wnd.ShowDialog();
        }
        public void ShowBanner()
        {
            BannerWindow wnd = new BannerWindow();
            CurrentActiveDialog = wnd;
            wnd.ShowDialog();
        }
        public void ShowDocSetDialog(Guid keyUvd)
        {
            DocSetDialogWindow wnd = new DocSetDialogWindow();
            CurrentActiveDialog = wnd;
            var vm = wnd.DataContext as DocSetDialogViewModel;
            // The document set is loaded for keyUvd before the window opens.
            vm.SetItems(keyUvd);
            wnd.ShowDialog();
        }

        /// <summary>
        /// Returns the chosen folder path, or an empty string when the user cancels.
        /// </summary>
        public string ShowselectFolderDialog()
        {
            string path = "";
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = "Выберите каталог с файлами для загрузки";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                path = dlg.SelectedPath;
            }
            return path;
        }
        /// <summary>
        /// Lets the user pick one file and opens FileLoadDialog for it. Returns an empty string
        /// after loading or when the picker is cancelled.
        /// </summary>
        public string ShowDownloadFileDialog()
        {
            string result = "";
            string path = "";
            string filter = "";
            if (DatabaseHelper.IsRegionalDb)
            {
                // The filter uses the OpenFileDialog format of description|pattern pairs, with
                // several patterns in one entry joined by semicolons. The first entry combines all
                // the others. This regional-database variant adds the *.uvd entry.
                filter = "Все поддерживаемые файлы (*.rvd;*.prot;*.4op;*.uvd;*.enr;*.op;*.exres)|*.rvd;*.prot;*.4op;*.uvd;*.enr;*.op;*.exres|Выгрузки базы для ЦЛРР (*.uvd)|*.uvd|Выгрузки протоколов из комиссии rvd (*.rvd)|*.rvd|Выгрузки протоколов из комиссии prot (*.prot)|*.prot|Выгрузки Актов из НОУ (*.enr)|*.enr|Выгрузки ЮЛ из ЛРР|*.4op|Выгрузки результатов из Облака|*.exres|Выгрузка базы ОП для ЛРР|*.op";
            }
            else
            {
                filter = "Все поддерживаемые файлы (*.rvd;*.prot;*.4op;*.enr;*.op;*.exres)|*.rvd;*.prot;*.4op;*.enr;*.op;*.exres|Выгрузки протоколов из комиссии rvd (*.rvd)|*.rvd|Выгрузки протоколов из комиссии prot (*.prot)|*.prot|Выгрузки Актов из НОУ (*.enr)|*.enr|Выгрузки ЮЛ из ЛРР|*.4op|Выгрузки результатов из Облака|*.exres|Выгрузка базы ОП для ЛРР|*.op";
            }
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            // For AppChop2 the database-based filter is ignored, and only *.4op, *.chopl and
            // *.chopli files are offered.
            openFileDialog1.Filter = ProgramContext.ProgramType == ProgramTypes.AppChop2 
                ? "Все поддерживаемые файлы (*.4op;*.chopl;*.chopli)|*.4op;*.chopl;*.chopli|Выгрузки ЮЛ из ЛРР|*.4op|Выгрузки ЮЛ из ЛРР2|*.chopl|Выгрузки изменений ЮЛ из ЛРР2|*.chopli" 
                : filter;
            if (openFileDialog1.ShowDialog() == true)
            {
                path = openFileDialog1.FileName;
                // The chosen file is wrapped in an array because FileLoadDialog takes a set of
                // files, as in ShowDownloadFilesFromDirectoryDialog.
                FileInfo[] files = new FileInfo[]
                {
                    new FileInfo(path)
                };
                if (files.Length > 0)
                {
                    FileLoadDialog wnd = new FileLoadDialog(files);
                    CurrentActiveDialog = wnd;
                    wnd.ShowDialog();
                }
                else
                {
                    result = "В данном каталоге не найдено подходящих файлов";
                }
            }
            return result;
        }
        /// <summary>
        /// Collects the files in the chosen folder that match each supported extension and hands
        /// all matches to a single FileLoadDialog. Returns an empty string on cancel or after
        /// loading, and a message when no file matches.
        /// </summary>
        public string ShowDownloadFilesFromDirectoryDialog()
        {
            string result = "";
            string path = "";
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = "Выберите каталог с файлами для загрузки";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                path = dlg.SelectedPath;
                DirectoryInfo di = new DirectoryInfo(path);
                FileInfo[] rvdFiles = di.GetFiles("*.rvd");
                FileInfo[] protFiles = di.GetFiles("*.prot");
                FileInfo[] fouropFiles = di.GetFiles("*.4op");
                FileInfo[] chopiFiles = di.GetFiles("*.chopli");
                FileInfo[] choplFiles = di.GetFiles("*.chopl");
                FileInfo[] uvdFiles = di.GetFiles("*.uvd");
                FileInfo[] opFiles = di.GetFiles("*.op");
                FileInfo[] enrFiles = di.GetFiles("*.enr");
                FileInfo[] exresFiles = di.GetFiles("*.exres");
                // AppChop2 loads only the .4op, .chopl and .chopli sets. Other program types load
                // every listed kind, with .uvd added only on a regional database.
                FileInfo[] forChopFiles = fouropFiles.Union(choplFiles).Union(chopiFiles).ToArray();
                FileInfo[] filesToBellator = rvdFiles.Union(protFiles).Union(fouropFiles).Union(chopiFiles).Union(choplFiles).Union(enrFiles).Union(opFiles).Union(exresFiles).ToArray();
                if (DatabaseHelper.IsRegionalDb)
                {
                    filesToBellator = filesToBellator.Union(uvdFiles).ToArray();
                }
                FileInfo[] files = ProgramContext.ProgramType == ProgramTypes.AppChop2 ? forChopFiles : filesToBellator;
                if (files.Length > 0)
                {
                    FileLoadDialog wnd = new FileLoadDialog(files);
                    wnd.ShowDialog();
                }
                else
                {
                    result = "В данном каталоге не найдено подходящих файлов";
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the typed children into a List&lt;object&gt; and passes typeof(T), so the editor
        /// knows their element type. uidoc stays Guid.Empty unless the editor ends with a current
        /// entity, in which case that entity's uidoc is returned alongside the editor's Result.
        /// </summary>
        public bool ShowGroupDocumentsEditorDialog<T>(mgo_doc key, object parent, object docParenObj, short? selectedNewTipDoc, ObservableCollection<T> childItems, out Guid uidoc, DateTime? date = null)
        {
            uidoc = Guid.Empty;
            Window wnd = new EditDocumentsView();
            var vm = wnd.DataContext as EditDocumentsViewModel;
            CurrentActiveDialog = wnd;
            var items = new List<object>();
            foreach (var item in childItems)
            {
                items.Add(item);
            }
            vm.SetCurrentEntity(key, parent, docParenObj, selectedNewTipDoc, typeof(T), items, date);
            wnd.ShowDialog();
            var result = vm.Result;
            if (vm.CurrentEntity != null)
            {
                uidoc = vm.CurrentEntity.uidoc;
            }
            return result;
        }

        /// <summary>
        /// Chooses the editor window by the entity type T. Each type maps to its own view, so at
        /// most one of the checks below assigns wnd. Returns false, without showing anything or
        /// changing CurrentActiveDialog, when no window matches T or its DataContext is not an
        /// EditorBaseViewModel&lt;T&gt;.
        /// </summary>
        public bool ShowEditorDialog<T>(List<T> selectedKeys, int mode, T prototypeObjKey, object parent, out T retObj) where T : class, INotifyPropertyChanged, new()
        {
            retObj = new T();
            bool result = false;
            EditorBaseViewModel<T> vm = null;
            Window wnd = null;
            if (typeof(T) == typeof(mgo_uvd))
            {
                wnd = new EditBellatorDivisionsView();
            }
            if (typeof(T) == typeof(mgo_ohrobj_or))
            {
                wnd = new EditSecuredObjectGunsView();
            }
            if (typeof(T) == typeof(mgo_workers))
            {
                wnd = new EditWorkersView();
            }
            if (typeof(T) == typeof(mgo_ul))
            {
                wnd = new EditOrganizationsView();
            }
            if (typeof(T) == typeof(mgo_kli))
            {
                wnd = new EditEmployeesView();
            }
            if (typeof(T) == typeof(mgo_ohrobj))
            {
                wnd = new EditSecuredObjectsView();
            }
            if (typeof(T) == typeof(mgo_ohrobj_other))
            {
                wnd = new EditSecuredObjectsOtherView();
            }
            if (typeof(T) == typeof(mgo_kxo))
            {
                wnd = new EditWeaponRoomsView();
            }
            if (typeof(T) == typeof(mgo_uch))
            {
                wnd = new EditFoundersView();
            }
            if (typeof(T) == typeof(mgo_doc))
            {
                wnd = new EditDocumentsView();
            }
            if (typeof(T) == typeof(mgo_address))
            {
                wnd = new EditAddressesView();
            }
            if (typeof(T) == typeof(mgo_plata_doc))
            {
                wnd = new EditDocPaymentView();
            }

            //віобор конкретного окна редактирования оружия в зависимости от кода КХО, к которому принадлежит оружие
            if (typeof(T) == typeof(mgo_kxo_or))
            {
                // The weapon editor needs a WeaponsViewModel parent to find the room of the first
                // selected weapon. A pr_kxo of 1 picks EditWeaponsView and 2 picks
                // EditWeaponsView2. Without such a parent, without a room, or with any other
                // pr_kxo, wnd stays null and the method returns false.
                var par = parent as WeaponsViewModel;
                if (par != null)
                {
                    var room = par.GetWeaponRoomByWeapon(selectedKeys.FirstOrDefault());
                    if (room != null)
                    {
                        switch (room.pr_kxo )
                        {
                            case 1:
                                wnd = new EditWeaponsView();
                                break;
                            case 2:
                                wnd = new EditWeaponsView2();
                                break;
                        }
                    }
                }
            }

            if (typeof(T) == typeof(mgo_services))
            {
                // mgo_services is edited in SelectServiceTypeDialogWindow, the same window
                // ShowSelectServiceTypeDialog uses. It is shown here only if its DataContext is an
                // EditorBaseViewModel<mgo_services>.
                wnd = new SelectServiceTypeDialogWindow();
            }
            if (typeof(T) == typeof(mgo_prim))
            {
                wnd = new EditAnnotationsView();
            }
            if (wnd != null)
            {
                vm = wnd.DataContext as EditorBaseViewModel<T>;
                if (vm != null)
                {
                    CurrentActiveDialog = wnd;
                    // Mode and the copy prototype are set before SetCurrentEntity, so the view
                    // model has them when it loads the selected keys.
                    vm.Mode = mode;
                    vm.PrototypeObjKeyForCopy = prototypeObjKey;
                    vm.SetCurrentEntity(selectedKeys, parent);
                    wnd.ShowDialog();
                    result = vm.Result;
                    // retObj starts as a new T and is replaced by the edited entity only when zero
                    // or one key was selected. A group edit over several keys therefore returns a
                    // fresh empty object.
                    if (selectedKeys.Count <= 1)
                    {
                        retObj = vm.CurrentEntity;
                    }
                    // Cleanup runs only after Result and CurrentEntity have been read.
                    vm.Cleanup();
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the child panel for a details view and links the two view models through ParentVm
        /// and ChildVm. The checks on ChildType and tag are independent and run in order, so when
        /// several match, the last one's view and view model win. For example, ChildType mgo_doc
        /// with tag "mgo_doc1" ends with the EmployeesView. When nothing matches, ChildContent is
        /// set to null.
        /// </summary>
        public void ShowChildDetails<T>(DetailsBaseViewModel<T> parentVm, string tag = "") where T : class, INotifyPropertyChanged, new()
        {
            UserControl wnd = null;
            if (parentVm.ChildType == typeof(mgo_address))
            {
                wnd = new AddressesView();
                var vm = wnd.DataContext as AddressesViewModel;
                vm.ParentVm = parentVm;
                parentVm.ChildVm = vm;
                if (parentVm is IDetailsWithKey)
                {
                    vm.IsParentView = false;
                    vm.ParentKey = (parentVm as IDetailsWithKey).CurrentKey;
                    vm.ParentObject = parentVm.SelectedEntity;
                    vm.ApplyFilter(true, false);
                }
            }
            // Unlike the other keyed branches, the document child gets no ParentKey and is
            // filtered by the parent's selected entity only.
            if (parentVm.ChildType == typeof(mgo_doc))
            {
                wnd = new DocumentsView();
                var vm = wnd.DataContext as DocumentsViewModel;
                vm.ParentVm = parentVm;
                parentVm.ChildVm = vm;
                if (parentVm is IDetailsWithKey)
                {
                    vm.IsParentView = false;
                    vm.ParentObject = parentVm.SelectedEntity;
                    vm.ApplyFilter(true, false);
                }
            }
            if (parentVm.ChildType == typeof(mgo_kxo_or))
            {
                wnd = new WeaponsView();
                var vm = wnd.DataContext as WeaponsViewModel;
                vm.ParentVm = parentVm;
                parentVm.ChildVm = vm;
                // Weapons are filtered by the parent room's UidKxo only when the parent is a
                // WeaponRoomsViewModel. Otherwise the view is linked but left unfiltered.
                if (parentVm is WeaponRoomsViewModel)
                {
                    vm.UidKxo = (parentVm as WeaponRoomsViewModel).SelectedEntity.UidKxo;
                    vm.ApplyFilter(true, false);
                }
            }
            if (parentVm.ChildType == typeof(mgo_prim))
            {
                wnd = new AnnotationsView();
                var vm = wnd.DataContext as AnnotationsViewModel;
                vm.ParentVm = parentVm;
                parentVm.ChildVm = vm;
                if (parentVm is IDetailsWithKey)
                {
                    vm.IsParentView = false;
                    vm.ParentKey = (parentVm as IDetailsWithKey).CurrentKey;
                    vm.ParentObject = parentVm.SelectedEntity;
                    vm.ApplyFilter(true, false);
                }
            }
            if (parentVm.ChildType == typeof(mgo_ohrobj_or))
            {
                wnd = new SecuredObjectGunsView();
                var vm = wnd.DataContext as SecuredObjectGunsViewModel;
                vm.ParentVm = parentVm;
                parentVm.ChildVm = vm;
                if (parentVm is IDetailsWithKey)
                {
                    vm.IsParentView = false;
                    vm.ParentKey = (parentVm as IDetailsWithKey).CurrentKey;
                    vm.ParentObject = parentVm.SelectedEntity;
                    vm.ApplyFilter(true, false);
                }
            }
            // The "mgo_doc" tags require parentVm to be a DocumentsBaseViewModel with a selected
            // document, and each child is filtered by that document's uidoc. For "mgo_doc1" an
            // organization with the document's ParentUid must also exist in OrgRepos with tiporg
            // set, because its value is read directly.
            if (tag == "mgo_doc1")
            {
                wnd = new EmployeesView();
                var vm = wnd.DataContext as EmployeesViewModel;
                vm.ParentVm = parentVm;
                parentVm.ChildVm = vm;
                vm.ParentDocId = (parentVm as DocumentsBaseViewModel).SelectedEntity.uidoc;
                Guid UidUl = (parentVm as DocumentsBaseViewModel).SelectedEntity.ParentUid;
                vm.TipOrg = ((ICrudRepository<mgo_ul>)vm.OrgRepos).Entities.FirstOrDefault(u => u.UidUl == UidUl).tiporg.Value;
                vm.ApplyFilter(true, false);
            }
            if (tag == "mgo_doc2")
            {
                wnd = new WeaponsView();
                var vm = wnd.DataContext as WeaponsViewModel;
                vm.ParentVm = parentVm;
                parentVm.ChildVm = vm;
                vm.ParentDocId = (parentVm as DocumentsBaseViewModel).SelectedEntity.uidoc;
                vm.ApplyFilter(true, false);
            }
            if (tag == "mgo_doc3")
            {
                wnd = new DocumentsView();
                var vm = wnd.DataContext as DocumentsViewModel;
                vm.ParentVm = parentVm;
                parentVm.ChildVm = vm;
                vm.ParentDocId = (parentVm as DocumentsBaseViewModel).SelectedEntity.uidoc;
                vm.ApplyFilter(true, false);
            }
            if (tag == "mgo_doc4")
            {
                wnd = new SecuredObjectsView();
                var vm = wnd.DataContext as SecuredObjectsViewModel;
                vm.ParentVm = parentVm;
                parentVm.ChildVm = vm;
                vm.ParentDocId = (parentVm as DocumentsBaseViewModel).SelectedEntity.uidoc;
                vm.ApplyFilter(true, false);
            }
            if (tag == "mgo_clients")
            {
                wnd = new ClientsView();
                var vm = wnd.DataContext as ClientsViewModel;
                vm.ParentVm = parentVm;
                parentVm.ChildVm = vm;
                // Clients are filtered only when the parent is a DocumentsBaseViewModel, and they
                // receive the whole selected document through ParentSelectedDoc rather than a
                // ParentDocId.
                if (parentVm is DocumentsBaseViewModel)
                {
                    var docVm = parentVm as DocumentsBaseViewModel;
                    vm.IsParentView = false;
                    vm.ParentSelectedDoc = docVm.SelectedEntity;
                    vm.ApplyFilter(true, false);
                }
            }
            if (parentVm.ChildType == typeof(mgo_services))
            {
                wnd = new ServicesView();
                var vm = wnd.DataContext as ServicesViewModel;
                vm.ParentVm = parentVm;
                parentVm.ChildVm = vm;
                if (parentVm is IDetailsWithKey)
                {
                    vm.IsParentView = false;
                    vm.ParentKey = (parentVm as IDetailsWithKey).CurrentKey;
                    vm.ParentObject = parentVm.SelectedEntity;
                    vm.ApplyFilter(true, false);
                }
            }
            parentVm.ChildContent = wnd;
        }
        /// <summary>
        /// Uses the shared locator view models for workers and divisions rather than anything owned
        /// by the dialog window. It links them as parent and child and filters workers by
        /// currentUvd's UidUvd, while the dialog's own view model only has its scale factor
        /// refreshed. Nothing here undoes that link or filter after the dialog closes.
        /// </summary>
        public void ShowManageUsersDialog(mgo_uvd currentUvd)
        {
            ManageWorkersDialogWindow wnd = new ManageWorkersDialogWindow();
            CurrentActiveDialog = wnd;
            var vmDlg = wnd.DataContext as ManageWorkersDialogViewModel;
            vmDlg.RefreshScaleFactor();
            var vm = ViewModelLocator.WorkersStatic;
            var vmFk = ViewModelLocator.BellatorDivisionsStatic as DetailsBaseViewModel<mgo_uvd>;
            vm.ParentVm = vmFk;
            vmFk.ChildVm = vm;
            if (vmFk is BellatorDivisionsViewModel)
            {
                vm.UidUvd = currentUvd.UidUvd;
                vm.ApplyFilter(true, false);
            }
            wnd.ShowDialog();
        }

        /// <summary>
        /// The list dialogs below refresh their view model's scale factor before ShowDialog.
        /// ShowListKliScans first loads the scans for uidKli with Init.
        /// </summary>
        public void ShowListNou()
        {
            ListNouDialogWindow wnd = new ListNouDialogWindow();
            CurrentActiveDialog = wnd;
            var vmDlg = wnd.DataContext as ListNouDialogViewModel;
            vmDlg.RefreshScaleFactor();
            wnd.ShowDialog();
        }

        public void ShowListNouInternet()
        {
            ListNouInternetWindow wnd = new ListNouInternetWindow();
            CurrentActiveDialog = wnd;
            var vmDlg = wnd.DataContext as ListNouInternetViewModel;
            vmDlg.RefreshScaleFactor();
            wnd.ShowDialog();
        }

        public void ShowChopBookingInfo()
        {
            ChopBookingInfoWindow wnd = new ChopBookingInfoWindow();
            CurrentActiveDialog = wnd;
            var vmDlg = wnd.DataContext as ChopBookingInfoViewModel;
            vmDlg.RefreshScaleFactor();
            wnd.ShowDialog();
        }

        public void ShowListKliScans(Guid uidKli)
        {
            ListKliScansWindow wnd = new ListKliScansWindow();
            CurrentActiveDialog = wnd;
            var vmDlg = wnd.DataContext as ListKliScansViewModel;
            vmDlg.Init(uidKli);
            vmDlg.RefreshScaleFactor();
            wnd.ShowDialog();
        }
        public void ShowBackupSetupDialog()
        {
            BackupSetupDialogWindow wnd = new BackupSetupDialogWindow();
            CurrentActiveDialog = wnd;
            wnd.ShowDialog();
        }
        public void ShowServicePasswordDialog()
        {
            ServicePasswordWindow wnd = new ServicePasswordWindow();
            CurrentActiveDialog = wnd;
            wnd.ShowDialog();
        }
        public void ShowBookingControlWindow()
        {
            OlrrBookingControlWindow wnd = new OlrrBookingControlWindow();
            CurrentActiveDialog = wnd;
            wnd.ShowDialog();
        }

        /// <summary>
        /// CurrentActiveDialog is not touched here. msg and filePath are joined by a new line for
        /// the displayed text, and filePath is also passed on separately.
        /// </summary>
        public bool ShowErrorDialog(string msg, string filePath)
        {
            
                        ErrorWindow wnd = new ErrorWindow(msg + Environment.NewLine + filePath, filePath);
                        wnd.ShowDialog();
                        // если нажали ok (OK_Click), то окно входа закрывается. Если нет, то значит просто закрыли окно
                        // форму оставляем открытой
                        return !wnd.MustClose;
        }

        public void ShowTemplatesDialog()
        {
            TemplatesWindow wnd = new TemplatesWindow();
            CurrentActiveDialog = wnd;
            var vmDlg = wnd.DataContext as TemplatesViewModel;
            // Templates are reloaded with Refresh before the window opens.
            vmDlg.Refresh();
            wnd.ShowDialog();
        }
        public void ShowDeleteHistoryWindow()
        {
            DeleteHistoryDialogWindow wnd = new DeleteHistoryDialogWindow();
            CurrentActiveDialog = wnd;
            var vmDlg = wnd.DataContext as DeleteHistoryDialogViewModel;
            vmDlg.RefreshScaleFactor();
            wnd.ShowDialog();
        }
        public void ShowUpdateHistoryWindow()
        {
            UpdateHistoryDialogWindow wnd = new UpdateHistoryDialogWindow();
            CurrentActiveDialog = wnd;
            var vmDlg = wnd.DataContext as UpdateHistoryDialogViewModel;
            vmDlg.RefreshScaleFactor();
            wnd.ShowDialog();
        }
        public void ShowAddHistoryWindow()
        {
            AddHistoryDialogWindow wnd = new AddHistoryDialogWindow();
            CurrentActiveDialog = wnd;
            var vmDlg = wnd.DataContext as AddHistoryDialogViewModel;
            vmDlg.RefreshScaleFactor();
            wnd.ShowDialog();
        }

        public void ShowMgoNotificationsWindow()
        {
            MgoNotificationsView wnd = new MgoNotificationsView();
            CurrentActiveDialog = wnd;
            var vmDlg = wnd.DataContext as MgoNotificationsViewModel;
            vmDlg.RefreshScaleFactor();
            // The find command is executed once before opening, so the window starts with the
            // search already run.
            vmDlg.FindCommand.Execute(null);
            wnd.ShowDialog();
        }

        public void ShowPortalWindow()
        {
            PortalWindow wnd = new PortalWindow();
            CurrentActiveDialog = wnd;
            var vmDlg = wnd.DataContext as PortalViewModel;
            vmDlg.RefreshScaleFactor();
            // SetData runs after the scale factor is refreshed and before the window opens.
            vmDlg.SetData();
            wnd.ShowDialog();
        }

        /// <summary>
        /// Reading NotificationsService here resolves the service if that has not happened yet. Its
        /// AllMessages go to the view model only when the DataContext is a NotificationsViewModel,
        /// and the window opens without setting CurrentActiveDialog.
        /// </summary>
        public void ShowNotificationsWindow()
        {
            NotificationsWindow wnd = new NotificationsWindow();
            var vmDlg = wnd.DataContext as NotificationsViewModel;
            if (vmDlg != null)
            {
                vmDlg.SetData(NotificationsService.AllMessages);
            }
            wnd.ShowDialog();
        }
    }
}
