/*
 * Drives the main window: it exposes the program-type flags, window title, icon, zoom level, busy
 * flag and a large set of menu commands, all built in the constructor. Most commands forward to
 * the App's WndManager to open a dialog or window. The longer database jobs share one pattern: ask
 * for confirmation, read the current selection from App, set IsBusy, run the work on a
 * BackgroundWorker, then clear IsBusy, rethrow any error on the UI thread and play a completion
 * sound. Progress text reaches the user through a logAction delegate that marshals to the UI
 * thread and sets the main title. The growl popup window is created in the constructor and is used
 * by ShowNotification until CleanAll sets the stop flag and closes it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.DbUpdates;
using ValmeVan.Domain.Facade;
using ValmeVan.Presentation.Views;
using WPFGrowlNotification;

namespace ValmeVan.Presentation.ViewModel
{
    /// <summary>
    /// Change notification comes from the ViewModelBase RaisePropertyChanged helper. Much of the
    /// state is read from static holders (ProgramContext, DatabaseHelper, ViewModelLocator) and
    /// from the App instance, not from fields of this class. Properties computed from
    /// ProgramContext raise no notification, so a binding sees a new value only when it reads the
    /// property again.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Distance in pixels from the top of the work area to the top of the growl popup window.
        /// </summary>
        private const double TopOffset = 20;
        /// <summary>
        /// Distance from the right edge of the work area back to the popup's left edge. With a work
        /// area starting at 0 and 1920 wide, Left becomes 0 + 1920 - 380 = 1540.
        /// </summary>
        private const double LeftOffset = 380;

        /// <summary>
        /// Each command is assigned exactly once, in the constructor. The private setters keep
        /// outside code from swapping them, and none of these properties raises a change
        /// notification.
        /// </summary>
        public RelayCommand ShowServicePasswordCommand { get; private set; }
        public RelayCommand ServicePasswordCommand { get; private set; }
        public RelayCommand ShowTruncateCommand { get; private set; }
        public RelayCommand ShowPortalSyncNoContra { get; private set; }
        public RelayCommand ShowPortalCommand { get; private set; }
        public RelayCommand BackupSetupCommand { get; private set; }
        public RelayCommand ExitCommand { get; private set; }
        public RelayCommand ShowAllNotifications { get; private set; }
        public RelayCommand AllDatabaseModeChangedCommand { get; private set; }
        public RelayCommand BellatorOrOrganizationsCommand { get; private set; }
        public RelayCommand ApplyScaleFactorCommand { get; private set; }
        public RelayCommand CloseCommand { get; private set; }
        public RelayCommand ChangePasswordCommand { get; private set; }
        public RelayCommand ShowTemplates { get; private set; }
        public RelayCommand WindowLoaded { get; private set; }
        public RelayCommand AboutCommand { get; private set; }
        public RelayCommand DownloadDataFromCatalogCommand { get; private set; }
        public RelayCommand DownloadDataFromFileCommand { get; private set; }
        public RelayCommand UploadClientsFromChopToNouCommand { get; private set; }
        public RelayCommand UploadDataFromBellatorToAipsOrujieDoopCommand { get; private set; }
        public RelayCommand UploadDataFromBellatorToAipsOrujieTxtUlCommand { get; private set; }
        public RelayCommand ShowBookingControlWindow { get; private set; }
        public RelayCommand UploadDataFromBellatorToAipsOrujieTxtFlCommand { get; private set; }
        public RelayCommand ShowUploadsCatalogCommand { get; private set; }
        public RelayCommand ClearWordProcesses { get; private set; }
        public RelayCommand ShowUpdateHistory { get; private set; }
        public RelayCommand ShowAddHistory { get; private set; }
        public RelayCommand ShowMgoNotifications { get; private set; }
        public RelayCommand UpdateDictionaries { get; private set; }
        public RelayCommand AddZoomCommand { get; private set; }
        public RelayCommand SubZoomCommand { get; private set; }
        public RelayCommand DocsCommand { get; private set; }
        public RelayCommand ManageUsersCommand { get; private set; }
        public RelayCommand ChangeLetter { get; private set; }
        public RelayCommand CreatePriglForAllChopsCommand { get; private set; }
        public RelayCommand TransferFromRegistrationToActualCommand { get; private set; }
        public RelayCommand ShowLogs { get; private set; }
        public RelayCommand UpdateDatePpInMgoDkCommand { get; private set; }
        public RelayCommand UpdateMgoResultsUidClientCommand { get; private set; }
        public RelayCommand LoadDataFromAipsXmlCommand { get; private set; }
        public RelayCommand LastDiplomClientCommand { get; private set; }
        public RelayCommand DeleteSyncDuplicates { get; private set; }
        public RelayCommand DeleteArcUlCommand { get; private set; }
        public RelayCommand DeleteArcEmplCommand { get; private set; }
        public RelayCommand DeleteArcOhrObjCommand { get; private set; }
        public RelayCommand DeleteOldDocPriglCommand { get; private set; }
        public RelayCommand DeleteErrorInfCommand { get; private set; }
        public RelayCommand TruncateTableForReginDbCommand { get; private set; }
        public RelayCommand ListNouCommand { get; private set; }
        public RelayCommand ShowMenuLoadObjectsFromExcel { get; private set; }
        public RelayCommand LoadObjectsFromExcelCommand { get; private set; }
        public RelayCommand ShowListNouInternetCommand { get; private set; }
        public RelayCommand ShowChopBookingInfoCommand { get; private set; }
        public RelayCommand UpdateLastPpKliCommand { get; private set; }
        private BellatorContext _context;

        /// <summary>
        /// Recomputed on every read from CurrentUser.IsAdmin: non-admins get Collapsed, so the menu
        /// item takes up no layout space, while admins get Visible. Nothing raises a change for it,
        /// so a change of user shows up only when the binding reads it again.
        /// </summary>
        public Visibility IsVisibleForAdmin { 
            get
            {
                // если пользователь не админ -> прячем пункт меню
                if(!ProgramContext.CurrentUser.IsAdmin)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Starts Collapsed and becomes Visible only after ShowServicePasswordCommand accepts the
        /// password. Nothing in this class sets it back.
        /// </summary>
        private Visibility _isVisibleServicePassword = Visibility.Collapsed;

        public Visibility IsVisibleServicePassword
        {
            // For an admin the stored field is ignored and Visible is returned. The setter still
            // stores the value and notifies, so a non-admin who later enters the password also
            // sees the item.
            get
            {
                // для админа сразу видно
                return ProgramContext.CurrentUser.IsAdmin ? Visibility.Visible : _isVisibleServicePassword;
            }
            set
            {
                _isVisibleServicePassword = value;
                RaisePropertyChanged("IsVisibleServicePassword");
            }
        }

        /// <summary>
        /// Revealed by ShowTruncateCommand once its password dialog returns true. No member here
        /// resets it to Collapsed.
        /// </summary>
        private Visibility _isVisibleTruncate = Visibility.Collapsed;

        public Visibility IsVisibleTruncate
        {
            get
            {
                return _isVisibleTruncate;
            }
            set
            {
                _isVisibleTruncate = value;
                RaisePropertyChanged("IsVisibleTruncate");
            }
        }

        /// <summary>
        /// Revealed by ShowMenuLoadObjectsFromExcel after its password dialog succeeds, which makes
        /// LoadObjectsFromExcelCommand reachable from the menu.
        /// </summary>
        private Visibility _isVisibleLoadObjectsFromExcel = Visibility.Collapsed;
        public Visibility IsVisibleLoadObjectsFromExcel
        {
            get
            {
                return _isVisibleLoadObjectsFromExcel;
            }
            set
            {
                _isVisibleLoadObjectsFromExcel = value;
                RaisePropertyChanged("IsVisibleLoadObjectsFromExcel");
            }
        }

        /// <summary>
        /// Visible only when the program type is RedBook, which is the case IsChopProgram tests
        /// for.
        /// </summary>
        public Visibility VisibleForChop
        {
            get
            {
                return IsChopProgram ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The only member here that guards against a missing CurrentUser: with no user it yields
        /// an empty string instead of reading login.
        /// </summary>
        public string CurrentLogin
        {
            get
            {
                string login = "";
                if (ProgramContext.CurrentUser != null)
                {
                    login = ProgramContext.CurrentUser.login;
                }
                return login;
            }
        }

        /// <summary>
        /// Builds a pack URI into the assembly's Icons folder and loads a new BitmapImage on each
        /// read. The file names do not match the enum names one to one. For example, Lic yields
        /// ".../Icons/RedBook.ico", RedBook yields GreenBook.ico, and any type not listed falls to
        /// the same BlueBook.ico as Fl.
        /// </summary>
        public BitmapImage WindowIcon
        {
            get
            {
                string iconFileName = "pack://application:,,,/ValmeVan.Presentation;component/Icons/";
                switch (ProgramType)
                {
                    case ProgramTypes.RedBook:
                        iconFileName += "GreenBook.ico";
                        break;
                    case ProgramTypes.Lic:
                        iconFileName += "RedBook.ico";
                        break;
                    case ProgramTypes.Fl:
                        iconFileName += "BlueBook.ico";
                        break;
                    case ProgramTypes.PoliceDepartment:
                        iconFileName += "Police.ico";
                        break;
                    default:
                        iconFileName += "BlueBook.ico";
                        break;
                }
                return new BitmapImage(new Uri(iconFileName));
            }
        }

        /// <summary>
        /// Each of the four flags that follow compares ProgramContext.ProgramType with a single
        /// enum value. At most one of them can be true, and all four are false for any other enum
        /// value.
        /// </summary>
        public bool IsChopProgram
        {
            get
            {
                return ProgramContext.ProgramType == ProgramTypes.RedBook;
            }
        }

        public bool IsBellatorProgram
        {
            get
            {
                return ProgramContext.ProgramType == ProgramTypes.Fl;
            }
        }

        public bool IsLicensesProgram
        {
            get
            {
                return ProgramContext.ProgramType == ProgramTypes.Lic;
            }
        }

        public bool IsPoliceDepartmentProgram
        {
            get
            {
                return ProgramContext.ProgramType == ProgramTypes.PoliceDepartment;
            }
        }

        /// <summary>
        /// Passes ProgramContext.ProgramType through so that WindowIcon and any bindings can switch
        /// on it.
        /// </summary>
        public ProgramTypes ProgramType
        {
            get
            {
                return ProgramContext.ProgramType;
            }
        }

        /// <summary>
        /// Mirrors the user's can_read right. WindowLoaded checks the same right to decide whether
        /// to move the user away from the organizations view.
        /// </summary>
        public bool CanRead
        {
            get
            {
                return ProgramContext.CurrentUser.can_read;
            }
        }

        /// <summary>
        /// The <see cref="IsBusy" /> property's name.
        /// </summary>
        public const string IsBusyPropertyName = "IsBusy";

        /// <summary>
        /// The background jobs set this to true through ViewModelLocator.MainStatic before starting
        /// a worker and set it back to false in RunWorkerCompleted.
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                // Skipping equal values avoids sending notifications when nothing changed, for
                // example when two completions both clear the flag.
                if (_isBusy == value)
                {
                    return;
                }                
                _isBusy = value;
                RaisePropertyChanged(IsBusyPropertyName);
            }
        }
        
        /// <summary>
        /// The <see cref="MainTitle" /> property's name.
        /// </summary>
        public const string MainTitlePropertyName = "MainTitle";
        
        /// <summary>
        /// Holds only the extra suffix. The getter builds the full title around it each time it is
        /// read.
        /// </summary>
        private string _mainTitle = "";
        public string MainTitle
        {
            // The getter starts with a district-database prefix, or the regional prefix when
            // DatabaseHelper.IsRegionalDb is set. It then appends the program type name and the
            // assembly version. When the suffix is null or empty, only that base text is returned;
            // otherwise " - " and the suffix are added.
            get
            {
                string dbTitle = "БД Округа - ";
                if (DatabaseHelper.IsRegionalDb)
                {
                    dbTitle = "БД Региона - ";
                }

                dbTitle += "Юр. лица: " + ProgramContext.ProgramTypeName + " - " + AssemblyHelper.GetProgramVersion();
                if (string.IsNullOrEmpty(_mainTitle))
                {
                    return dbTitle;
                }
                return dbTitle + " - " + _mainTitle;
            }
            set
            {
                // The comparison is against the stored suffix, not the composed title, so setting
                // the same suffix twice raises nothing even if the database mode has changed in
                // between.
                if (_mainTitle == value)
                {
                    return;
                }
                _mainTitle = value;
                RaisePropertyChanged(MainTitlePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="MainContent" /> property's name.
        /// </summary>
        public const string MainContentPropertyName = "MainContent";

        /// <summary>
        /// Holds the view currently hosted in the main area. BellatorOrOrganizationsCommand decides
        /// where to go by testing whether this is a TabsView or a BellatorTabsView, and
        /// AllDatabaseModeChangedCommand can run only while it is a TabsView.
        /// </summary>
        private UIElement _mainContent = null;
        public UIElement MainContent
        {
            get
            {
                return _mainContent;
            }
            set
            {
                if (_mainContent == value)
                {
                    return;
                }
                _mainContent = value;
                RaisePropertyChanged(MainContentPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ScaleFactor" /> property's name.
        /// </summary>
        public const string ScaleFactorPropertyName = "ScaleFactor";

        /// <summary>
        /// The applied zoom as a fraction, where 1.0 means 100 %. It is set only through
        /// ApplyScaleFactorCommand, which divides ScaleFactorSetting by 100.
        /// </summary>
        private double _scaleFactor = 1.0;
        public double ScaleFactor
        {
            get
            {
                return _scaleFactor;
            }
            set
            {
                if (_scaleFactor == value)
                {
                    return;
                }
                _scaleFactor = value;
                RaisePropertyChanged(ScaleFactorPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="FirstNavigateButton" /> property's name.
        /// </summary>
        public const string FirstNavigateButtonPropertyName = "FirstNavigateButton";

        /// <summary>
        /// Label of the button that switches between the organizations tabs and the divisions view.
        /// It starts with the "choose district" text held in the constant. ShowBellatorDivisions
        /// replaces it with the "back to enterprises" text, and BellatorOrOrganizationsCommand
        /// restores the constant.
        /// </summary>
        private string _firstNavigateButton = ToBellatorText;
        private const string ToBellatorText = "^ Выбрать округ ^";
        public string FirstNavigateButton
        {
            get
            {
                return _firstNavigateButton;
            }
            set
            {
                if (_firstNavigateButton == value)
                {
                    return;
                }
                _firstNavigateButton = value;
                RaisePropertyChanged(FirstNavigateButtonPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ScaleFactorSetting" /> property's name.
        /// </summary>
        public const string ScaleFactorSettingPropertyName = "ScaleFactorSetting";

        /// <summary>
        /// Zoom as a percentage that is being edited but not yet applied. The add and subtract
        /// commands move it one point at a time, and the value is stored exactly as given. It is
        /// overwritten in the constructor with the value saved in the config.
        /// </summary>
        private double _scaleFactorSetting = 100.0;
        public double ScaleFactorSetting
        {
            get
            {
                return _scaleFactorSetting;
            }
            set
            {
                if (_scaleFactorSetting == value)
                {
                    return;
                }
                _scaleFactorSetting = value;
                RaisePropertyChanged(ScaleFactorSettingPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="AllDatabaseModeOn" /> property's name.
        /// </summary>
        public const string AllDatabaseModeOnPropertyName = "AllDatabaseModeOn";

        /// <summary>
        /// Besides notifying, the setter refreshes the main window title using the "mgo_ul" key, so
        /// the title follows the mode switch. Equal values return early and skip that refresh.
        /// </summary>
        private bool _allDatabaseModeOn;
        public bool AllDatabaseModeOn
        {
            get
            {
                return _allDatabaseModeOn;
            }
            set
            {
                if (_allDatabaseModeOn == value)
                {
                    return;
                }
                _allDatabaseModeOn = value;
                RaisePropertyChanged(AllDatabaseModeOnPropertyName);
                ((App)Application.Current).RefreshMainWindowTitle("mgo_ul");
            }
        }

        /// <summary>
        /// Builds every command and creates the growl window, then loads and applies the saved
        /// zoom. The zoom step comes last because it calls ApplyScaleFactorCommand, which must
        /// already be assigned by then.
        /// </summary>
        public MainViewModel(BellatorContext context)
        {
            _context = context;

            // Initialize growl we should do it in dispatcher thread
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // The popup is a WPF window, so it has to be created on the dispatcher thread.
                // CheckBeginInvokeOnUI runs the action at once when already on that thread and
                // otherwise queues it. In the queued case the field stays null until the action
                // runs.
                _growlNotifications = new GrowlNotifiactions();
                // Positions the popup near the top-right corner of the work area, using the two
                // offset constants.
                _growlNotifications.Top = SystemParameters.WorkArea.Top + TopOffset;
                _growlNotifications.Left =
                    SystemParameters.WorkArea.Left + SystemParameters.WorkArea.Width - LeftOffset;
            });


            // Runs when the window finishes loading. It opens the organizations tabs and refreshes
            // the title for mgo_ul, then switches the keyboard input language to ru-RU. Users
            // without read rights are sent on to the divisions view. Unless the user has turned
            // the news off, the about dialog is shown so the version notes appear.
            WindowLoaded = new RelayCommand(() =>
                {
                    // Загружаем вкладки организаций по умолчанию
                    ((App)Application.Current).WndManager.ShowTabsViewPart(typeof(mgo_ul));
                    //task 7445
                    ((App)Application.Current).RefreshMainWindowTitle(typeof (mgo_ul).Name);

                    // Меняем язык ввода на русский
                    System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(new CultureInfo("ru-RU"));
                    // и если пользователь не имеет права на просмотр Юр. лиц
                    if (!ProgramContext.CurrentUser.can_read)
                    {
                        // то показываем ему Предприятия
                        ShowBellatorDivisions();
                    }
                    // Если необходимо, то показываем список обновлений программы
                    if (!ProgramContext.CurrentUser.NoShowNewsVersion)
                        ((App)Application.Current).WndManager.ShowAboutDialog();
                });

            

            // Asks the current tabs view model to process its active tab again, passing true.
            // CanExecute restricts this to the time when MainContent is the organizations
            // TabsView.
            AllDatabaseModeChangedCommand = new RelayCommand(() =>
            {
                ViewModelLocator.TabsStatic.ProceedCurrentTab(true);

            },() => { return MainContent is TabsView; });

            // Toggles the main area. From TabsView it goes to the divisions view. From
            // BellatorTabsView it returns to the organizations tabs. Any other content leaves the
            // command doing nothing.
            BellatorOrOrganizationsCommand = new RelayCommand(() =>
            {
                if (MainContent is TabsView)
                {
                    ShowBellatorDivisions();
                }
                else if (MainContent is BellatorTabsView)
                {
                    //заглушка, чтобы при переходе в mgo_ul не отправлялся REST-запрос
                    ViewModelLocator.TabsStatic.FromBellatorTransition = true;

                    // The transition flag is set on the line before this on purpose: the tabs view
                    // model must see it before SetOrganizationsTab and ShowTabsViewPart run.
                    ViewModelLocator.TabsStatic.SetOrganizationsTab();
                    ((App)Application.Current).WndManager.ShowTabsViewPart(typeof(mgo_ul));
                    //task 7445
                    ((App)Application.Current).RefreshMainWindowTitle(typeof(mgo_ul).Name);
                    // Returns the navigation button label to its initial text, undoing the change
                    // made in ShowBellatorDivisions.
                    FirstNavigateButton = ToBellatorText;
                }

            });

            // Opens user management for the currently selected division. CanExecute keeps the
            // command disabled while App.CurrentUvd is null, so the dialog never receives a null
            // division from here.
            ManageUsersCommand = new RelayCommand(() =>
            {
                ((App)Application.Current).WndManager.ShowManageUsersDialog(((App)Application.Current).CurrentUvd);
            },() => { return ((App)Application.Current).CurrentUvd != null; });

            BackupSetupCommand = new RelayCommand(() =>
            {
                ((App)Application.Current).WndManager.ShowBackupSetupDialog();
            });

            // PassWindow is opened with the "showsp" key. ShowDialog returns a nullable bool, and
            // only true counts, so both cancelling and closing the dialog (false or null) leave
            // the item hidden.
            ShowServicePasswordCommand = new RelayCommand(() =>
                {
                    PassWindow passwindow = new PassWindow("showsp");
                    if (passwindow.ShowDialog() == true)
                    {
                        IsVisibleServicePassword = Visibility.Visible;
                    }                    
                });

            ServicePasswordCommand = new RelayCommand(() =>
                {
                    ((App)Application.Current).WndManager.ShowServicePasswordDialog();
                });

            // Adds one point to the pending percentage, for example 100 to 101. It takes effect as
            // 1.01 only after ApplyScaleFactorCommand runs.
            AddZoomCommand = new RelayCommand(() =>
                {
                    ScaleFactorSetting += 1;
                });

            // Subtracts one point from the pending percentage. As with adding, nothing changes on
            // screen until the zoom is applied.
            SubZoomCommand = new RelayCommand(() =>
            {
                ScaleFactorSetting -= 1;
            });

            ApplyScaleFactorCommand = new RelayCommand(() =>
            {
                // Converts the percentage to a fraction, for example 125 becomes 1.25. ScaleFactor
                // is updated before the save is attempted, so a failed save still leaves the new
                // zoom in effect.
                ScaleFactor = ScaleFactorSetting / 100;

                try
                {
                    // Persists the percentage, not the fraction, because the constructor reads it
                    // back into ScaleFactorSetting.
                    ConfigHelper.SaveZoom(ScaleFactorSetting);
                }
                catch (Exception ex)
                {
                    // The failure is reported and logged with the full exception text and then
                    // swallowed, so a save error does not stop the command.
                    string message = "Ошибка сохранения данных о масштабе: " + ex.ToString();
                    ((App)Application.Current).WndManager.ShowErrorMessage(message);
                    Logger.WriteLog(message, "");
                }
            });

            ListNouCommand = new RelayCommand(() =>
            {
                ((App)Application.Current).WndManager.ShowListNou();
            });

            // The directory import dialog returns error text. Null or empty means success;
            // anything else is shown to the user. CanExecute requires the can_full right.
            DownloadDataFromCatalogCommand = new RelayCommand
                (() =>
                 {
                     string error = ((App)Application.Current).WndManager.ShowDownloadFilesFromDirectoryDialog();
                     if (!String.IsNullOrEmpty(error))
                         ((App)Application.Current).WndManager.ShowErrorMessage(error);
                 }, () => { return ProgramContext.CurrentUser.can_full; });

            // Same contract as the directory import, but for a single file. It also requires
            // can_full.
            DownloadDataFromFileCommand = new RelayCommand
                (() =>
                 {
                     string error = ((App)Application.Current).WndManager.ShowDownloadFileDialog();
                     if (!String.IsNullOrEmpty(error))
                         ((App)Application.Current).WndManager.ShowErrorMessage(error);
                 }, () => { return ProgramContext.CurrentUser.can_full; });

            UploadClientsFromChopToNouCommand = new RelayCommand
                (() =>
                    {
                        // The busy flag is raised before the worker starts and is cleared only in
                        // RunWorkerCompleted, on both the success and the error path.
                        ViewModelLocator.MainStatic.IsBusy = true;

                        var exchange = InjectionKernelHelper.Get<XmlExchange>();
                        BackgroundWorker worker = new BackgroundWorker();

                        // The worker body plays the completion sound on the background thread.
                        worker.DoWork += (s, e) =>
                        {
                            new SoundService().EndOperationSound(true);
                        };
                        
                        // RunWorkerCompleted runs on the thread that started the worker, which is
                        // the UI thread here. Rethrowing e.Error sends a background failure into
                        // the application's handling of unhandled exceptions instead of losing it.
                        worker.RunWorkerCompleted += (s, e) =>
                        {
                            ViewModelLocator.MainStatic.IsBusy = false;
                            if (e.Error != null)
                            {
                                throw e.Error;
                            }
                        };

                        worker.RunWorkerAsync();
                    },
                    () => { return 
                                    //1. пользователь выбрал ЮЛ и
                                    ((App)Application.Current).SelectedClients != null && ((App)Application.Current).SelectedClients.Count > 0; 
                                    //2. Список ЮЛ, выбранный пользователем, НЕ пустой 
                    });


            ShowUploadsCatalogCommand = new RelayCommand
                (() =>
                {
                    // Passing a directory path to Process.Start opens it in the shell's file
                    // browser.
                    Process.Start(PathHelper.GetUploadsUserDirectory()); 
                });


            ShowTemplates = new RelayCommand
                (() =>
                {
                    ((App)Application.Current).WndManager.ShowTemplatesDialog();
                });


            ShowUpdateHistory = new RelayCommand
                (() =>
                {
                    ((App)Application.Current).WndManager.ShowUpdateHistoryWindow();
                });

            ShowAddHistory = new RelayCommand
                (() =>
                {
                    ((App)Application.Current).WndManager.ShowAddHistoryWindow();
                });

            ShowMgoNotifications = new RelayCommand
                (() =>
                {
                    ((App)Application.Current).WndManager.ShowMgoNotificationsWindow();
                });

            //Закрыть все открытые Word документы пользователя
            ClearWordProcesses = new RelayCommand
                (() =>
                {
                    // The if statement has no braces, so the whole foreach is its body and runs
                    // only after the user confirms. Every process named WINWORD that the call can
                    // see is killed outright, and any unsaved documents in them are lost.
                    if(((App)Application.Current).WndManager.ShowQuestionMessage("Внимание! Будут закрыты все документы Word. Вы уверены?"))
                    foreach (var proc in Process.GetProcessesByName("WINWORD"))
                    {
                        proc.Kill();
                    }
                });

            UpdateDictionaries = new RelayCommand
               (() =>
               {
                   if (((App)Application.Current).WndManager.ShowQuestionMessage("Внимание! Будут обновлены системные справочники. Вы уверены?"))
                    {
                        // ForceUpdateDictionaries reports problems as text. An empty or null
                        // result counts as success and shows the info message.
                        string err = DbUpdatesService.ForceUpdateDictionaries();
                        if (!String.IsNullOrEmpty(err))
                        {
                            ((App)Application.Current).WndManager.ShowErrorMessage("Произошли ошибки при обновлении словарей: " + err);
                        }
                        else
                        {
                            ((App)Application.Current).WndManager.ShowInfoMessage("Обновление словарей прошло успешно.");
                        }
                    }
               });

            ChangeLetter = new RelayCommand
                (() =>
                {
                    // Runs DatabaseHelper.ChangeLetter off the UI thread. Unlike most jobs here,
                    // it asks for no confirmation and plays no sound at the end.
                    ViewModelLocator.MainStatic.IsBusy = true;
                    BackgroundWorker worker = new BackgroundWorker();

                    worker.DoWork += (s, e) =>
                    {
                        DatabaseHelper.ChangeLetter();
                    };
                    worker.RunWorkerCompleted += (s, e) =>
                    {
                        ViewModelLocator.MainStatic.IsBusy = false;
                        if (e.Error != null)
                        {
                            // Rethrown on the UI thread, as in the other workers, after IsBusy has
                            // already been cleared.
                            throw e.Error;
                        }
                    };

                    worker.RunWorkerAsync();

                });

            //Создать Приглашения для субъектов, срок действия ЛРР которых попал в период, выбранный пользователем
            CreatePriglForAllChopsCommand = new RelayCommand
                (() =>
                {
                    if (((App)Application.Current).WndManager.ShowQuestionMessage("Внимание! Будут созданы Приглашения для всех ЮЛ, срок проверки сотрудников которых попадет в заданный Вами период. Продолжить?"))
                    {
                        //метод-делегат для логирования
                        Action<string> logAction = (log) =>
                        {
                            // Progress text is marshalled to the UI thread and shown through
                            // WndManager.SetMainTitle. When the caller is already on the UI
                            // thread, it is applied at once.
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                ((App)Application.Current).WndManager.SetMainTitle(log);
                            }
                                );
                        };
                        //форма выбора периода
                        SelectPeriodViewModel vmp = null;
                        // The period dialog and the document creation are queued on the
                        // dispatcher, so the command handler returns first. Both then run on the
                        // UI thread, not on a worker, and IsBusy is never set for them.
                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            vmp = ((App)Application.Current).WndManager.ShowSelectPeriodDialog();
                            // A null view model or an unconfirmed dialog cancels the run. Only a
                            // confirmed period passes DateBegin and DateEnd on.
                            if (vmp != null && vmp.IsConfirmed)
                            {
                                InjectionKernelHelper.Get<CreateDocsForAllChops>().CreatePriglForAllChops(vmp.DateBegin, vmp.DateEnd,
                                                                                                          logAction);
                            }
                        }));
                    }
                });


            //Перемещение ЛРР из статуса "На регистрации" в статус "Действующее".
            TransferFromRegistrationToActualCommand = new RelayCommand
                (() =>
                {
                    //метод-делегат для логирования
                    Action<string> logAction = (log) =>
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ((App)Application.Current).WndManager.SetMainTitle(log);
                        }
                            );
                    };
                    // Queued on the dispatcher with no confirmation step. The status transfer runs
                    // on the UI thread and reports progress through logAction.
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        InjectionKernelHelper.Get<StatusFacade>().TransferFromRegistrationToActual(logAction);
                    }));
                });

            ShowLogs = new RelayCommand
                (() =>
                {
                    // Opens the logs directory in the shell's file browser.
                    Process.Start(PathHelper.GetLogsDir());
                });

            DeleteSyncDuplicates = new RelayCommand
                (() => 
                {
                    // Removes duplicates for the currently selected organization only. The check
                    // for a selection happens after the user confirms, and a missing organization
                    // aborts with an error message.
                    if (((App) Application.Current).WndManager.ShowQuestionMessage("Подтверждаете выполнение данной операции?"))
                    {
                        // The organization is captured once, before the worker starts, so changing
                        // the selection while the job runs does not change its target.
                        mgo_ul curOrg = ((App)Application.Current).CurrentOrganization;

                        if (curOrg == null)
                        {
                            ((App)Application.Current).WndManager.ShowErrorMessage("Организация не выбрана!");
                            return;
                        }

                        //метод-делегат для логирования
                        Action<string> logAction = (log) => DispatcherHelper.CheckBeginInvokeOnUI(() => ((App)Application.Current).WndManager.SetMainTitle(log));

                        ViewModelLocator.MainStatic.IsBusy = true;
                        BackgroundWorker worker = new BackgroundWorker();
                        // The organization's UidUl is passed as a string together with logAction,
                        // so the helper can report progress in the title.
                        worker.DoWork += (s, ev) => DatabaseHelper.RemoveDuplicatesInChop(curOrg.UidUl.ToString(), logAction);
                        worker.RunWorkerCompleted += (s, ev) =>
                                                         {
                                                             ViewModelLocator.MainStatic.IsBusy = false;
                                                             if (ev.Error != null)
                                                             {
                                                                 throw ev.Error;
                                                             }
                                                             // The sound plays only on success, because a
                                                             // rethrown error leaves the handler before this
                                                             // line.
                                                             new SoundService().EndOperationSound(true);
                                                         };
                        worker.RunWorkerAsync();
                    }
                });

            #region Регламентные операции - Удаление архивной информации

            // The archive cleanups that follow share one shape: confirm, require App.CurrentUvd,
            // build a cutoff date inside the worker, call a DeleteUnnecessaryInformation method
            // with the division's UidUvd, then clear IsBusy, rethrow any error, and play the
            // completion sound.
            DeleteArcUlCommand = new RelayCommand
                (() =>
                    {
                        if (((App)Application.Current).WndManager.ShowQuestionMessage("Внимание! Будут удалены Предприятия в статусе Архив, снятые с учета до 01.01.2007г. Продолжить?"))
                        {
                            // The division is read after the confirmation. A null value aborts
                            // with an error message before IsBusy is ever set.
                            mgo_uvd curBellator = ((App)Application.Current).CurrentUvd;

                            if (curBellator == null)
                            {
                                ((App)Application.Current).WndManager.ShowErrorMessage("Подразделение ЛРР не выбрано!");
                                return;
                            }

                            //метод-делегат для логирования
                            Action<string> logAction = (log) => DispatcherHelper.CheckBeginInvokeOnUI(() => ((App)Application.Current).WndManager.SetMainTitle(log));

                            ViewModelLocator.MainStatic.IsBusy = true;
                            BackgroundWorker worker = new BackgroundWorker();
                            worker.DoWork += (s, ev) =>
                            {
                                // This cutoff must stay in step with the date quoted in the
                                // confirmation text shown above, since the user agrees to that
                                // text.
                                DateTime dateBeginCut = new DateTime(2007, 1, 1);
                                InjectionKernelHelper.Get<DeleteUnnecessaryInformation>().DeleteArcUl(curBellator.UidUvd, dateBeginCut, logAction);
                            };
                            worker.RunWorkerCompleted += (s, ev) =>
                            {
                                ViewModelLocator.MainStatic.IsBusy = false;
                                if (ev.Error != null)
                                {
                                    throw ev.Error;
                                }
                                new SoundService().EndOperationSound(true);
                            };
                            worker.RunWorkerAsync();
                        }

                    });
            // Archived employees are removed by the same pattern, using the same fixed cutoff as
            // the enterprise cleanup.
            DeleteArcEmplCommand = new RelayCommand
                (() =>
                    {
                        if (((App)Application.Current).WndManager.ShowQuestionMessage("Внимание! Будут удалены Сотрудники в статусе Архив, уволенные до 01.01.2007г. Продолжить?"))
                        {
                            mgo_uvd curBellator = ((App)Application.Current).CurrentUvd;

                            if (curBellator == null)
                            {
                                ((App)Application.Current).WndManager.ShowErrorMessage("Подразделение ЛРР не выбрано!");
                                return;
                            }

                            //метод-делегат для логирования
                            Action<string> logAction = (log) => DispatcherHelper.CheckBeginInvokeOnUI(() => ((App)Application.Current).WndManager.SetMainTitle(log));

                            ViewModelLocator.MainStatic.IsBusy = true;
                            BackgroundWorker worker = new BackgroundWorker();
                            worker.DoWork += (s, ev) =>
                            {
                                DateTime dateBeginCut = new DateTime(2007, 1, 1);
                                // The division scope and the cutoff are passed to the service,
                                // which reports progress through logAction.
                                InjectionKernelHelper.Get<DeleteUnnecessaryInformation>().DeleteArcEmpl(curBellator.UidUvd, dateBeginCut, logAction);
                            };
                            worker.RunWorkerCompleted += (s, ev) =>
                            {
                                ViewModelLocator.MainStatic.IsBusy = false;
                                if (ev.Error != null)
                                {
                                    throw ev.Error;
                                }
                                new SoundService().EndOperationSound(true);
                            };
                            worker.RunWorkerAsync();
                        }

                    });
            // Archived guarded objects are removed for the selected division, using the same
            // cutoff as the two commands before it.
            DeleteArcOhrObjCommand = new RelayCommand
                (() =>
                {
                    if (((App)Application.Current).WndManager.ShowQuestionMessage("Внимание! Будут удалены Охр. объекты в статусе Архив, снятые с охраны до 01.01.2007г. Продолжить?"))
                    {
                        mgo_uvd curBellator = ((App)Application.Current).CurrentUvd;

                        if (curBellator == null)
                        {
                            ((App)Application.Current).WndManager.ShowErrorMessage("Подразделение ЛРР не выбрано!");
                            return;
                        }

                        //метод-делегат для логирования
                        Action<string> logAction = (log) => DispatcherHelper.CheckBeginInvokeOnUI(() => ((App)Application.Current).WndManager.SetMainTitle(log));

                        ViewModelLocator.MainStatic.IsBusy = true;
                        BackgroundWorker worker = new BackgroundWorker();
                        worker.DoWork += (s, ev) =>
                        {
                            DateTime dateBeginCut = new DateTime(2007, 1, 1);
                            InjectionKernelHelper.Get<DeleteUnnecessaryInformation>().DeleteArcOhrObj(curBellator.UidUvd, dateBeginCut, logAction);
                        };
                        worker.RunWorkerCompleted += (s, ev) =>
                        {
                            ViewModelLocator.MainStatic.IsBusy = false;
                            if (ev.Error != null)
                            {
                                throw ev.Error;
                            }
                            new SoundService().EndOperationSound(true);
                        };
                        worker.RunWorkerAsync();
                    }

                });
            // The old-document cleanup uses a later fixed cutoff than the archive commands,
            // matching the date in its own confirmation text.
            DeleteOldDocPriglCommand = new RelayCommand
                (() =>
                    {
                        if (((App)Application.Current).WndManager.ShowQuestionMessage("Внимание! Будут удалены устаревшие документы (Приглашения, Уведомления) до 01.01.2015г. Продолжить?"))
                        {
                            mgo_uvd curBellator = ((App)Application.Current).CurrentUvd;

                            if (curBellator == null)
                            {
                                ((App)Application.Current).WndManager.ShowErrorMessage("Подразделение ЛРР не выбрано!");
                                return;
                            }

                            //метод-делегат для логирования
                            Action<string> logAction = (log) => DispatcherHelper.CheckBeginInvokeOnUI(() => ((App)Application.Current).WndManager.SetMainTitle(log));

                            ViewModelLocator.MainStatic.IsBusy = true;
                            BackgroundWorker worker = new BackgroundWorker();
                            worker.DoWork += (s, ev) =>
                            {
                                DateTime dateBeginCut = new DateTime(2015, 1, 1);
                                InjectionKernelHelper.Get<DeleteUnnecessaryInformation>().DeleteOldDocPrigl(curBellator.UidUvd, dateBeginCut, logAction);
                            };
                            worker.RunWorkerCompleted += (s, ev) =>
                            {
                                ViewModelLocator.MainStatic.IsBusy = false;
                                if (ev.Error != null)
                                {
                                    throw ev.Error;
                                }
                                new SoundService().EndOperationSound(true);
                            };
                            worker.RunWorkerAsync();
                        }

                    });
            // Records in the erroneous-record status are removed once they have been in that
            // status for more than a month, as the confirmation text describes.
            DeleteErrorInfCommand = new RelayCommand
                (() =>
                    {
                        if (((App)Application.Current).WndManager.ShowQuestionMessage("Внимание! Будет удалена информация в статусе 'Ошибочная запись' (если с момента перевода в статус прошло больше месяца). Продолжить?"))
                        {
                            mgo_uvd curBellator = ((App)Application.Current).CurrentUvd;

                            if (curBellator == null)
                            {
                                ((App)Application.Current).WndManager.ShowErrorMessage("Подразделение ЛРР не выбрано!");
                                return;
                            }

                            //метод-делегат для логирования
                            Action<string> logAction = (log) => DispatcherHelper.CheckBeginInvokeOnUI(() => ((App)Application.Current).WndManager.SetMainTitle(log));

                            ViewModelLocator.MainStatic.IsBusy = true;
                            BackgroundWorker worker = new BackgroundWorker();
                            worker.DoWork += (s, ev) =>
                            {
                                // The threshold is today's date minus one calendar month.
                                // AddMonths clamps to the last valid day, so on the 31st, with a
                                // 30-day previous month, the result is the 30th of that month.
                                DateTime dateBadState = DateTime.Today.AddMonths(-1);
                                InjectionKernelHelper.Get<DeleteUnnecessaryInformation>().DeleteErrorInf(curBellator.UidUvd, dateBadState, logAction);
                            };
                            worker.RunWorkerCompleted += (s, ev) =>
                            {
                                ViewModelLocator.MainStatic.IsBusy = false;
                                if (ev.Error != null)
                                {
                                    throw ev.Error;
                                }
                                new SoundService().EndOperationSound(true);
                            };
                            worker.RunWorkerAsync();
                        }

                    });

            #endregion

            #region Прописать пароль на очистку таблиц данных
            
            // PassWindow is opened with the "truncateall" key. Only a true result reveals the
            // truncate menu item, through IsVisibleTruncate.
            ShowTruncateCommand = new RelayCommand
                (() =>
                    {
                        PassWindow passwindow = new PassWindow("truncateall");
                        if (passwindow.ShowDialog() == true)
                        {
                            IsVisibleTruncate = Visibility.Visible;
                        }
                    });

            #endregion

            #region Очистка данных в базе регионального ЛРР-ЧОП

            // A second guard behind the password-revealed menu item: the full wipe runs only when
            // DatabaseHelper.IsRegionalDb is true, and otherwise only an info message is shown.
            TruncateTableForReginDbCommand = new RelayCommand
                (() =>
                {
                    //Если программа работает с региональной базой, то разрешаем выполнять операцию
                    if (DatabaseHelper.IsRegionalDb)
                    {
                        if (((App)Application.Current).WndManager.ShowQuestionMessage("ВНИМАНИЕ!!! БУДЕТ УДАЛЕНА ВСЯ ИНФОРМАЦИЯ ИЗ БАЗЫ ДАННЫХ!!! Продолжить?"))
                        {
                            //метод-делегат для логирования
                            Action<string> logAction = (log) => DispatcherHelper.CheckBeginInvokeOnUI(() => ((App)Application.Current).WndManager.SetMainTitle(log));

                            ViewModelLocator.MainStatic.IsBusy = true;
                            BackgroundWorker worker = new BackgroundWorker();
                            // TruncateTableForReginDb receives no division scope, only the logging
                            // delegate, which matches the warning that all data will be deleted.
                            worker.DoWork += (s, ev) => InjectionKernelHelper.Get<DeleteUnnecessaryInformation>().TruncateTableForReginDb(logAction);
                            worker.RunWorkerCompleted += (s, ev) =>
                            {
                                ViewModelLocator.MainStatic.IsBusy = false;
                                if (ev.Error != null)
                                {
                                    throw ev.Error;
                                }
                                new SoundService().EndOperationSound(true);
                            };
                            worker.RunWorkerAsync();
                        }
                    }
                    //иначе (работаем с основной базой) - сообщаем об этом
                    else
                    {
                        ((App)Application.Current).WndManager.ShowInfoMessage("Удаление возможно только для базы региона.");
                    }

                });
            #endregion

            // Queued on the dispatcher with no confirmation and no busy flag. The service updates
            // records and reports through logAction from the UI thread.
            UpdateDatePpInMgoDkCommand = new RelayCommand
                (() =>
                {
                    //метод-делегат для логирования
                    Action<string> logAction = (log) =>
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ((App)Application.Current).WndManager.SetMainTitle(log);
                        }
                            );
                    };
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        InjectionKernelHelper.Get<CreateDocsForAllChops>().UpdateDatePpInMgoDk(logAction);
                    }));
                });

            // Same shape as the command above: a one-step service call on the UI thread, with
            // progress text shown in the title.
            UpdateMgoResultsUidClientCommand = new RelayCommand
                (() =>
                {
                    //метод-делегат для логирования
                    Action<string> logAction = (log) =>
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ((App)Application.Current).WndManager.SetMainTitle(log);
                        }
                            );
                    };
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        InjectionKernelHelper.Get<CreateDocsForAllChops>().Update_mgo_results_UidClient(logAction);
                    }));
                });

            LastDiplomClientCommand = new RelayCommand
                (() =>
                {
                    //метод-делегат для логирования
                    Action<string> logAction = (log) =>
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ((App)Application.Current).WndManager.SetMainTitle(log);
                        }
                            );
                    };
                    // The file selection dialog supplies a path, a sheet name and a start row. A
                    // null result or an unconfirmed dialog skips the processing.
                    SelectFileForActionViewModel vmp = null;
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        vmp = ((App)Application.Current).WndManager.ShowSelectFileForActionDialog();
                        if (vmp != null && vmp.IsConfirmed)
                        {
                            // The Excel processing runs on the UI thread, inside the dispatcher
                            // callback that opened the dialog.
                            InjectionKernelHelper.Get<ExcelFileProcessing>().LastDiplomOfClient(logAction, vmp.PathReport, vmp.SheetName, vmp.StartRow);
                        }
                    }));
                });

            #region Кнопка для загрузки охран. объектов из Excel

            ShowMenuLoadObjectsFromExcel = new RelayCommand
                (() =>
                {
                    // PassWindow is opened with the "loadobj" key. Only a true result makes the
                    // Excel import item visible.
                    PassWindow passwindow = new PassWindow("loadobj");
                    if (passwindow.ShowDialog() == true)
                    {
                        IsVisibleLoadObjectsFromExcel = Visibility.Visible;
                    }
                });
            // Uses the same file selection contract as LastDiplomClientCommand, but loads guarded
            // objects from the chosen sheet.
            LoadObjectsFromExcelCommand = new RelayCommand
                (() =>
                {
                    //метод-делегат для логирования
                    Action<string> logAction = (log) =>
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ((App)Application.Current).WndManager.SetMainTitle(log);
                        }
                            );
                    };
                    SelectFileForActionViewModel vmp = null;
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        vmp = ((App)Application.Current).WndManager.ShowSelectFileForActionDialog();
                        if (vmp != null && vmp.IsConfirmed)
                        {
                            InjectionKernelHelper.Get<ExcelFileProcessing>().LoadObjectsFromExcel(logAction, vmp.PathReport, vmp.SheetName, vmp.StartRow);
                        }
                    }));
                });
            #endregion

            // Uses the same dialog and dispatcher pattern, this time updating records from the
            // chosen sheet through UpdateLastPpKli.
            UpdateLastPpKliCommand = new RelayCommand
                (() =>
                {
                    //метод-делегат для логирования
                    Action<string> logAction = (log) =>
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ((App)Application.Current).WndManager.SetMainTitle(log);
                        }
                            );
                    };
                    SelectFileForActionViewModel vmp = null;
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        vmp = ((App)Application.Current).WndManager.ShowSelectFileForActionDialog();
                        if (vmp != null && vmp.IsConfirmed)
                        {
                            InjectionKernelHelper.Get<ExcelFileProcessing>().UpdateLastPpKli(logAction, vmp.PathReport, vmp.SheetName, vmp.StartRow);
                        }
                    }));
                });

            ShowBookingControlWindow = new RelayCommand
                (() =>
                {
                    ((App)Application.Current).WndManager.ShowBookingControlWindow();
                });

            DocsCommand = new RelayCommand
                (() =>
                {
                    // The guide's path is built from the docs directory and a fixed file name.
                    // Process.Start opens it with whatever program is associated with that file
                    // type.
                    Process.Start(Path.Combine(PathHelper.GetDocsDir(), "Руководство оператора ЛРР-ЧОП.docx"));
                });

            AboutCommand = new RelayCommand
                (() =>
                    {
                        ((App)Application.Current).WndManager.ShowAboutDialog();
                    });

            //Отобразить портал
            ShowPortalCommand = new RelayCommand
                (() =>
                {
                    ((App) Application.Current).WndManager.ShowPortalWindow();
                });


            // Exit does not close the program. It runs ExitCommandMethod, which sends the user
            // back to the login flow.
            ExitCommand = new RelayCommand(ExitCommandMethod);

            ShowAllNotifications = new RelayCommand
                (() =>
                {
                    ((App)Application.Current).WndManager.ShowNotificationsWindow();
                });

            // Needs both the "contra" password and a delegate assigned to ShowPortalNoContra. The
            // dialog always opens first; with no delegate assigned, a correct password does
            // nothing.
            ShowPortalSyncNoContra = new RelayCommand
                (() =>
                {
                    PassWindow passwindow = new PassWindow("contra");
                    if (passwindow.ShowDialog() == true && ShowPortalNoContra != null)
                    {          
                        ShowPortalNoContra();
                    }
                });

            // The shutdown flag on App is set before Shutdown is called, so code that runs during
            // shutdown can tell a deliberate close from other closes.
            CloseCommand = new RelayCommand
                (() =>
                {
                    ((App)Application.Current).IsAppInShuttingDownProcess = true;
                    Application.Current.Shutdown();
                });

            // The dialog is passed null; what that argument selects is decided inside WndManager.
            ChangePasswordCommand = new RelayCommand
                (() =>
                {
                    ((App)Application.Current).WndManager.ShowChangePasswordDialog(null);
                });

            ShowListNouInternetCommand = new RelayCommand
                (() =>
                {
                    ((App)Application.Current).WndManager.ShowListNouInternet();
                });

            ShowChopBookingInfoCommand = new RelayCommand
                (() =>
                {
                    ((App)Application.Current).WndManager.ShowChopBookingInfo();
                });

            // The saved zoom percentage is loaded first and then applied. Applying also writes the
            // same value back to the config.
            ScaleFactorSetting = ConfigHelper.GetZoom();
            ApplyScaleFactorCommand.Execute(null);
        }

        /// <summary>
        /// Delegates to WndManager.Relogin, which decides how the current session ends.
        /// </summary>
        private void ExitCommandMethod()
        {
            ((App)Application.Current).WndManager.Relogin();
        }

        /// <summary>
        /// Shared by WindowLoaded and BellatorOrOrganizationsCommand. It shows the divisions view,
        /// refreshes the title using the mgo_uvd type name, and flips the navigation label so the
        /// same button leads back.
        /// </summary>
        private void ShowBellatorDivisions()
        {
            ((App)Application.Current).WndManager.ShowBellatorDivisionsView();
            //task 7445
            ((App)Application.Current).RefreshMainWindowTitle(typeof(mgo_uvd).Name);
            FirstNavigateButton = "˅ В Предприятия ˅";         
        }

        /// <summary>
        /// Sends notification to user
        /// </summary>
        /// <param name="msg">Message</param>
        public void ShowNotification(string msg)
        {
            // Calls made after CleanAll are dropped here, so nothing is added to the growl window
            // once it has been closed.
            if (!_stopNotifications)
            {

                // Callers may be on any thread. The popup and the message are handled on the UI
                // thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                    _growlNotifications.AddNotification(new Notification
                    {
                        Title = "Напоминание",
                    ImageUrl = @"pack://application:,,,/Resources/notification-icon.png",
                    Message = msg
                    });
                    // After the popup is added, the default Messenger broadcasts
                    // "AnimateNotificationButton" with this instance as sender, for any registered
                    // listener.
                    Messenger.Default.Send(new NotificationMessage(this, "AnimateNotificationButton"));
            });
        }
        }

        /// <summary>
        /// Order matters: the stop flag is set first so new notifications are ignored, then
        /// WndManager stops its own notifications, and last the growl window is closed.
        /// </summary>
        public void CleanAll()
        {
            _stopNotifications = true;
            ((App)Application.Current).WndManager.StopNotifications();
            _growlNotifications.Close();
        }

        /// <summary>
        /// Set only by CleanAll and never cleared, so notifications stay off for the rest of this
        /// instance's life.
        /// </summary>
        private bool _stopNotifications;
        
        /// <summary>
        /// Created on the UI thread in the constructor. Its position comes from the work area plus
        /// the offset constants.
        /// </summary>
        private WPFGrowlNotification.GrowlNotifiactions _growlNotifications;

        /// <summary>
        /// Public delegate field that outside code assigns. ShowPortalSyncNoContra invokes it only
        /// when it is non-null and the password dialog has succeeded.
        /// </summary>
        public Action ShowPortalNoContra;
    }
}
