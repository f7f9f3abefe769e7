/*
 * Backs a dialog that edits the backup scheduler settings, starts a manual database backup,
 * restores a chosen backup and shows the backup log. Settings are kept as an XML string under the
 * "BackupScheduler" key: Init deserializes it into BackupSettingsProp and lists the available
 * backups, and SaveCommandMethod serializes it back. Backup creation and restore both run on a
 * BackgroundWorker and push progress text to the UI dispatcher through a log callback. Both keep
 * CanClose false until the worker finishes. The dialog is closed through a messenger notification,
 * not through a window reference.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Ninject;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Misc;
using ValmeVan.Domain.Other;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using System.Windows;
using ValmeVan.Presentation.Services;
using ValmeVan.Domain.Models;
using CoreT;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Threading;
using System.Threading;

namespace ValmeVan.Presentation.ViewModel.Other
{
    public class BackupSetupDialogViewModel : ScalableViewModel
    {
        #region Fields

        /// <summary>
        /// Wraps the same settings repository. Reads go straight to the repository, while writes go
        /// through this service.
        /// </summary>
        private readonly SettingsService _settingsService;
        private ISettingsRepository _settingsRepository;
        #endregion

        #region Properties

        /// <summary>
        /// The <see cref="CreateInfo" /> property's name.
        /// </summary>
        public const string CreateInfoPropertyName = "CreateInfo";

        private string _createInfo = "";

        /// <summary>
        /// Sets and gets the CreateInfo property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string CreateInfo
        {
            get
            {
                return _createInfo;
            }

            set
            {
                if (_createInfo == value)
                {
                    return;
                }

                _createInfo = value;
                RaisePropertyChanged(CreateInfoPropertyName);
            }
        }

       

        /// <summary>
        /// The <see cref="RestoreInfo" /> property's name.
        /// </summary>
        public const string RestoreInfoPropertyName = "RestoreInfo";

        private string _restoreInfo = "";

        /// <summary>
        /// Sets and gets the RestoreInfo property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string RestoreInfo
        {
            get
            {
                return _restoreInfo;
            }

            set
            {
                if (_restoreInfo == value)
                {
                    return;
                }

                _restoreInfo = value;
                RaisePropertyChanged(RestoreInfoPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Backups" /> property's name.
        /// </summary>
        public const string BackupsPropertyName = "Backups";

        private List<BackupInfo> _backups = new List<BackupInfo>();

        /// <summary>
        /// Sets and gets the Backups property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public List<BackupInfo> Backups
        {
            get
            {
                return _backups;
            }

            set
            {
                if (_backups == value)
                {
                    return;
                }

                _backups = value;
                RaisePropertyChanged(BackupsPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="SelectedBackup" /> property's name.
        /// </summary>
        public const string SelectedBackupPropertyName = "SelectedBackup";

        private BackupInfo _selectedBackup = null;

        /// <summary>
        /// Sets and gets the SelectedBackup property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public BackupInfo SelectedBackup
        {
            get
            {
                return _selectedBackup;
            }

            set
            {
                if (_selectedBackup == value)
                {
                    return;
                }

                _selectedBackup = value;
                RaisePropertyChanged(SelectedBackupPropertyName);
            }
        }
        
        /// <summary>
        /// The <see cref="CanClose" /> property's name.
        /// </summary>
        public const string CanClosePropertyName = "CanClose";

        /// <summary>
        /// False while a manual backup or restore is running. Each completion handler sets it back
        /// to true, whether the operation succeeded or not.
        /// </summary>
        private bool _canClose = true;

        /// <summary>
        /// Sets and gets the CanClose property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool CanClose
        {
            get
            {
                return _canClose;
            }

            set
            {
                if (_canClose == value)
                {
                    return;
                }

                _canClose = value;
                RaisePropertyChanged(CanClosePropertyName);
            }
        }
        /// <summary>
        /// The <see cref="ErrorsText" /> property's name.
        /// </summary>
        public const string ErrorsTextPropertyName = "ErrorsText";

        private string _errorsText = "";

        /// <summary>
        /// Sets and gets the ErrorsText property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string ErrorsText
        {
            get
            {
                return _errorsText;
            }

            set
            {
                if (_errorsText == value)
                {
                    return;
                }

                _errorsText = value;
                RaisePropertyChanged(ErrorsTextPropertyName);
            }
        }
        /// <summary>
        /// The <see cref="BackupSettingsProp" /> property's name.
        /// </summary>
        public const string BackupSettingsPropPropertyName = "BackupSettingsProp";

        /// <summary>
        /// Starts as a default BackupSettings instance. It stays that way when no stored setting
        /// exists or when the stored XML deserializes to null.
        /// </summary>
        private BackupSettings _backupSettings = new BackupSettings();

        /// <summary>
        /// Sets and gets the BackupSettingsProp property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public BackupSettings BackupSettingsProp
        {
            get
            {
                return _backupSettings;
            }

            set
            {
                if (_backupSettings == value)
                {
                    return;
                }

                _backupSettings = value;
                RaisePropertyChanged(BackupSettingsPropPropertyName);
            }
        }
        #endregion

        #region Команды
        public RelayCommand BrowseFolderCommand { get; protected set; }

        public RelayCommand ShowLogsCommand { get; protected set; }

        public RelayCommand SaveCommand { get; protected set; }

        public RelayCommand CancelCommand { get; protected set; }

        public RelayCommand RestoreBackupCommand { get; protected set; }
        public RelayCommand CreateBackupCommand { get; protected set; }
        #endregion

        #region Конструкторы
        /// <summary>
        /// RestoreBackupCommand can execute only while a backup is selected. Init runs at the end,
        /// so the stored settings and the backup list are loaded by the time the constructor
        /// returns.
        /// </summary>
        public BackupSetupDialogViewModel(ISettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository;
            _settingsService = new SettingsService(_settingsRepository);
            
            #region Конфигурирование команд
            // Команда закрытия окна
            CancelCommand = new RelayCommand(CloseCurrentWindow);
            
            // Команда сохранения настроек
            SaveCommand = new RelayCommand(SaveCommandMethod, CanSaveCommandMethod);

            // Команда выбора папки бэкапов
            BrowseFolderCommand = new RelayCommand(BrowseFolderCommandMethod);

            // Команда просмотра логов по созданию дампов БД
            ShowLogsCommand = new RelayCommand(ShowLogsCommandMethod);

            // Команда ручного создания дампа
            CreateBackupCommand = new RelayCommand(CreateBackupMethod);

            // Команда загрузки дампа
            RestoreBackupCommand = new RelayCommand(RestoreBackupMethod, () => { return SelectedBackup != null; });
            #endregion

            Init();
        }
        #endregion

        #region Методы
        public void Init()
        {
            // A missing or whitespace-only setting keeps the current defaults. Otherwise the XML
            // is deserialized, and the result replaces the settings only if it is non-null.
            var backupSettingsStr = _settingsRepository.GetSettingBySettingType("BackupScheduler");
            if (!String.IsNullOrWhiteSpace(backupSettingsStr))
            {
                var restoredSettings = TXmlUtility.XmlStr2Obj<BackupSettings>(backupSettingsStr);
                if (restoredSettings != null)
                {
                    BackupSettingsProp = restoredSettings;
                }
            }

            // Each Init call refreshes the backup list from ExchangeService and empties
            // RestoreInfo.
            Backups = ExchangeService.GetAllBackups();
            RestoreInfo = "";
        }

        /// <summary>
        /// Asks for confirmation, then runs the backup on a worker thread. dumpCreated is shared by
        /// the two handlers. DoWork sets it from MakeBackup's result, and it stays false if
        /// anything throws, which the completion handler reports as an error pointing to the logs.
        /// </summary>
        private void CreateBackupMethod()
        {
            if (!((App)Application.Current).WndManager.ShowQuestionMessage("Вы уверены, что хотите запустить резервное копирование?"))
                return;

            bool dumpCreated = false;
            CanClose = false;

            // Captured on the thread the command runs on, so the worker can post progress and
            // completion updates back to it.
            var uiDispatcher = Dispatcher.CurrentDispatcher;
            BackgroundWorker backupWorker = new BackgroundWorker();
            backupWorker.DoWork += (s, a) =>
                {
                    try
                    {
                        var backupScheduler = new BackupScheduler(InjectionKernelHelper.Get<IScheduleRepository>(), InjectionKernelHelper.Get<SettingsService>());
                        CreateInfo = "Выполняется резервное копирование...";
                        // Each log line from the backup is posted with BeginInvoke, so CreateInfo
                        // changes on the captured dispatcher's thread without blocking the worker.
                        dumpCreated = backupScheduler.MakeBackup(999,
                            (log) => uiDispatcher.BeginInvoke(new Action(() => { CreateInfo = log; })), false);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are caught inside DoWork, so RunWorkerCompleted still runs
                        // with dumpCreated false. The full exception text is both shown in
                        // ErrorsText and written to the log.
                        ErrorsText = ex.ToString();
                        Logger.WriteLog(ex.ToString(), "");
                    }
                };
            // Completion is posted to the captured dispatcher. CanClose is restored on both
            // branches; only the CreateInfo message differs.
            backupWorker.RunWorkerCompleted += (s, a) =>
                {
                    uiDispatcher.BeginInvoke(new Action(() =>
                        {
                            if (dumpCreated)
                            {
                                CreateInfo = "Резервная копия успешно создана";
                                CanClose = true;
                            }
                            else
                            {
                                CanClose = true;
                                CreateInfo = "Произошла ошибка! Подробности в логах.";
                            }
                        }));
                };
            backupWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Follows the same worker pattern as CreateBackupMethod, after a confirmation that warns
        /// the current database will be lost. The selected backup's BackupName identifies what
        /// ExchangeService.RestoreBackup loads, and restore progress goes to RestoreInfo.
        /// </summary>
        private void RestoreBackupMethod()
        {
            if (!((App)Application.Current).WndManager.ShowQuestionMessage("Вы уверены, что хотите Восстановить старый дамп базы? ВНИМАНИЕ! При этом ТЕКУЩАЯ БАЗА БУДЕТ УТЕРЯНА!"))
                return;

            bool dumpCreated = false;
            CanClose = false;

            var uiDispatcher = Dispatcher.CurrentDispatcher;
            BackgroundWorker backupWorker = new BackgroundWorker();
            backupWorker.DoWork += (s, a) =>
                {
                    try
                    {
                        dumpCreated = ExchangeService.RestoreBackup(SelectedBackup.BackupName, (log) => uiDispatcher.BeginInvoke(new Action(() => { RestoreInfo = log; })));
                    }
                    catch (Exception ex)
                    {
                        ErrorsText = ex.ToString();
                        Logger.WriteLog(ex.ToString(), "");
                    }
                };
            backupWorker.RunWorkerCompleted += (s, a) =>
                {
                    uiDispatcher.BeginInvoke(new Action(() =>
                        {
                            // On success the dialog shows the restart notice, waits five seconds,
                            // re-enables closing, closes itself and asks the window manager to log
                            // in again. On failure it only re-enables closing and points to the
                            // logs.
                            if (dumpCreated)
                            {
                                RestoreInfo = "Резервная копия была успешно восстановлена. Программа будет перезапущена.";
                                Thread.Sleep(5000);
                                CanClose = true;
                                CloseCurrentWindow();
                                ((App)Application.Current).WndManager.Relogin();
                            }
                            else
                            {
                                CanClose = true;
                                RestoreInfo = "Произошла ошибка при восстановлении дампа! Подробности в логах.";
                            }
                        }));
                };
            backupWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Writes a header and the backup log text into a .txt file in the temp folder. It then
        /// opens the file through the shell, so the program associated with .txt files displays it.
        /// </summary>
        private void ShowLogsCommandMethod()
        {
            // GetTempFileName creates an empty temp file. Appending .txt gives a different path,
            // which the first AppendAllText call creates.
            var fn = Path.GetTempFileName() + ".txt";
            File.AppendAllText(fn,
"Журнал создания резервных копий" + Environment.NewLine +
"-------------------------------------------------------------" + Environment.NewLine);
            var logFile = ExchangeService.GetBackupLogs();
            File.AppendAllText(fn, logFile);
            Process.Start(fn);
        }
        private void BrowseFolderCommandMethod()
        {
        }

        private bool CanSaveCommandMethod()
        {
            return true;
        }
        /// <summary>
        /// Serializes the current settings to XML, stores them under the same "BackupScheduler" key
        /// that Init reads, and then closes the dialog.
        /// </summary>
        private void SaveCommandMethod()
        {
            var backupSettingsStr = TXmlUtility.Obj2XmlStr(BackupSettingsProp);
            _settingsService.SetSetting("BackupScheduler", backupSettingsStr);
            CloseCurrentWindow();
        }
        /// <summary>
        /// Sends a NotificationMessage with this view model as sender and the text
        /// "CloseWindowBoundToMe". Whoever handles that message decides which window closes;
        /// nothing is closed here directly.
        /// </summary>
        private void CloseCurrentWindow()
        {
            Messenger.Default.Send<NotificationMessage>(new NotificationMessage(this, "CloseWindowBoundToMe"));
        }
        #endregion
    }
}
