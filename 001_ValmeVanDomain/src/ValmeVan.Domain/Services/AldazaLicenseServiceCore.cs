/*
 * Brings the server up and takes it down again. Start checks or creates the database and applies
 * auto and schema updates, then builds the backup and task services and renews the license for the
 * Chop program type. It then opens the network host, starts background work and opens web-socket
 * clients through ConnectToCollector. Stop closes the socket clients gathered by
 * ConnectToCollector, all three service hosts and the background services. The task service sits
 * in a static field, so every instance shares it, and StartAllTasksForce works on it. The program
 * type read from settings decides both the license steps and whether any sockets are opened.
 */
using Aldaza.LicenseService;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.CloudServices;
using ValmeVan.Domain.Services.DbUpdates;
using ValmeVan.Domain.Services.Notifications;
using ValmeVan.Domain.Services.SimpleTypes;
using ValmeVan.Domain.Services.WindowsService;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace ValmeVan.Domain.Services
{
    public class AldazaLicenseServiceCore
    {
        private ServiceHost _licenseServiceHost;
        private ServiceHost _fileServiceHost;
        private ServiceHost _exchangeServiceHost;
        private BackupService _backupService;
        /// <summary>
        /// Static, so one task service outlives instances and repeated Start calls; Start creates
        /// it only while it is null, and StartAllTasksForce returns null until that has happened.
        /// </summary>
        private static TasksService _tasksService;
        private SettingsService _settingsService;
        private ChopNotificationsProcessor _chopNotificationsProc;
        private OlrrNotificationsProcessor _olrrNotificationsProc;
        private LicenseActivationService _licenseService;
        /// <summary>
        /// ConnectToCollector adds one client per matching organization number to this list, and
        /// Stop walks it to close each one.
        /// </summary>
        private List<NotificationsChecker> _webSocketClients = new List<NotificationsChecker>();
        private BellatorContext _context;
        private Task _task;
        public static Action OnShutdown;

        //инициализация конструктора
        public AldazaLicenseServiceCore(ChopNotificationsProcessor chopNotificationsProc,
            OlrrNotificationsProcessor olrrNotificationsProc, BellatorContext context,
            SettingsService settingsService, LicenseActivationService licenseService)
        {
            _chopNotificationsProc = chopNotificationsProc;
            _olrrNotificationsProc = olrrNotificationsProc;
            _context = context;
            _settingsService = settingsService;
            _licenseService = licenseService;
        }

        #region Start

        public void Start(Dispatcher dispatcher)
        {
            try
            {
                Logger.WriteLog("Подготовка к запуску...", "Info");

                // The database and its tables are created only when the connection check fails;
                // each failure is logged and thrown, which ends Start before any service is built.
                if (!DatabaseHelper.CanConnectToDb())
                {
                    if (!DbUpdatesService.CreateDbValmevan())
                    {
                        Logger.WriteLog("Отсутствует соединение с БД! Проверьте состояние службы MYSQLRSPB и порт.", "Info");
                        throw new Exception("Отсутствует соединение с БД! Проверьте состояние службы MYSQLRSPB и порт.");
                    }

                    if (!DbUpdatesService.CreateTableValmevan())
                    {
                        Logger.WriteLog("Нарушена структура таблиц БД!", "Info");
                        throw new Exception("БД не готова к работе. Нарушена структура таблиц.");
                    }
                }

                var autoUpdateService = new AutoUpdateService(GetProgramType(), dispatcher);
                autoUpdateService.CheckUpdates();

                Logger.WriteLog("Сервис автообновлений запущен", "Info");

                bool mustExecuteUpdate = false;
                // The update executor runs this callback when it applies updates. Besides setting
                // the flag, it takes a backup first, but only for a non-regional database with the
                // Chop program type.
                Action OnUpdatesApplied = new Action(() =>
                {
                    mustExecuteUpdate = true;
                    if (!DatabaseHelper.IsRegionalDb && GetProgramType() == ProgramTypes.Chop)
                    {
                        Logger.WriteLog("ДЕЛАЮ РЕЗЕРВНОЕ КОПИРОВАНИЕ ПЕРЕД ОБНОВЛЕНИЕМ БД", "Info");
                        BackupScheduler scheduler = new BackupScheduler(InjectionKernelHelper.Get<IScheduleRepository>(), InjectionKernelHelper.Get<SettingsService>());
                        scheduler.MakeBackup(999, msg => Logger.WriteLog("Резервное копирование: " + msg, ""), false);

                        Logger.WriteLog("Резервное копирование завершено 👍", "Info");
                    }
                });
                // A false result goes to the outer catch, so no network host or task is started
                // against a database whose updates failed.
                if (!new UpdatesExecutor().CheckDbAndExecuteupdate(OnUpdatesApplied))
                    throw new Exception("Не удалось применить обновления к БД...");

                if (mustExecuteUpdate)
                    Logger.WriteLog("Обновления к БД применены.", "Info");

                if (_tasksService == null)
                    _tasksService = new TasksService();
                Logger.WriteLog("Сервис задач инициализирован.", "Info");

                if (_backupService == null)
                    _backupService = new BackupService();
                Logger.WriteLog("Сервис резервного копирования инициализирован.", "Info");

                ProgramContext.ProgramType = GetProgramType();
                // License update and renewal run only for the Chop type, after the database is
                // ready and before the network host opens.
                if (ProgramContext.ProgramType == ProgramTypes.Chop)
                {
                    ProgramContext.DataFromChopVerified = true;
                    _licenseService.UpdateLicense();
                    _licenseService.RenewLicense();
                }

                // The license and file hosts are constructed but only the exchange host is opened;
                // Stop still aborts and closes all three.
                _licenseServiceHost = new ServiceHost(typeof(WcfLicenseService));
                _fileServiceHost = new ServiceHost(typeof(FileService));
                // под Mono порт слушает одна ServiceHost с одним экземпляром привязки: ExchangeService отвечает и на адресах WcfLicenseService и FileService
                _exchangeServiceHost = new ServiceHost(typeof(ExchangeService));
                // Every endpoint gets the first endpoint's binding object, so all addresses share
                // one binding instance; indexing [0] needs at least one configured endpoint.
                foreach (var endpoint in _exchangeServiceHost.Description.Endpoints) endpoint.Binding = _exchangeServiceHost.Description.Endpoints[0].Binding;
                _exchangeServiceHost.Open();
                System.Transactions.Transaction.Current = null; // под Mono Open оставляет на потоке свою транзакцию, и соединения с БД входили бы в неё
                Logger.WriteLog("!Сетевые службы запущены!", "Info");

                //запускаем службу резервного копирования
                _backupService.Start();

                var watch = Stopwatch.StartNew();
                //запускаем службу мониторинга задач. Делаем это ПОСЛЕ запуска БД!
                _tasksService.StartHeartbeatTimer();
                watch.Stop();
                long ms = watch.ElapsedMilliseconds;
                Logger.WriteLog($"Сервис задач запущен за {ms} мс.", "Info");

                //запускаем все задачи из таблицы
                var watch2 = Stopwatch.StartNew();
                // Here false is passed, while the manual StartAllTasksForce path passes true.
                _tasksService.ExecuteAllTasks(false);
                watch2.Stop();
                long ms2 = watch2.ElapsedMilliseconds;
                Logger.WriteLog($"Задачи запущены за {ms2} мс.", "Info");

                var watch3 = Stopwatch.StartNew();
                // Sockets are opened only after the backup service, the heartbeat and the tasks
                // are running.
                ConnectToCollector();
                watch3.Stop();
                long ms3 = watch3.ElapsedMilliseconds;

                Logger.WriteLog("<<<<< (= !Компоненты запущены! =) >>>>>", "Info");

                // Once all components run, ConfigHelper saves the current login list from the
                // workers facade to XML.
                ConfigHelper.SaveListLoginXml(InjectionKernelHelper.Get<WorkersFacade>().ListUsersForLogin());

                var _uvdFacade = InjectionKernelHelper.Get<UvdFacade>();
                //добавляю управления из файла в справочник
                var resCympaniesAdd = _uvdFacade.AddToUvdFromUvdRegions();
                // Only a positive count of added regions is logged; zero writes nothing.
                if (resCympaniesAdd > 0)
                    Logger.WriteLog(string.Format("=== Добавлены регионы в mgo_uvd: {0} === ", resCympaniesAdd), "Info");
            }
            catch (Exception e)
            {
                // A failure in any step is logged in full and rethrown to the caller; services
                // already started are not stopped here.
                Logger.WriteLog(e.ToString(), "");
                throw;
            }
        }

        private ProgramTypes GetProgramType()
        {
            // The settings value is cast through byte to the enum; a number with no named member
            // matches neither Chop branch, so no license steps or sockets run.
            ProgramTypes programType = (ProgramTypes)(byte)_settingsService.ProgramType;
            return programType;
        }
        #endregion

        #region ConnectToCollector

        public void ConnectToCollector()
        {
            var programType = GetProgramType();
            Logger.WriteLog("Сервер запускается с типом программы = " + programType, "Info");
            if (programType == ProgramTypes.Chop)
            {
                // Для каждого ОСК подключаем Web-сокет
                foreach (int oskNum in _context.mgo_ul.Where(w => w.tiporg == 107 && w.pr_status == 1 && w.ChopNum > 0).Select(c => c.ChopNum).ToList())
                {
                    NotificationsChecker nc = new NotificationsChecker(_chopNotificationsProc,
                        _olrrNotificationsProc, oskNum.ToString(), ProgrKindEnum.Chop);
                    nc.TryConnectToWebSocketsServer();
                    _webSocketClients.Add(nc);
                }
            }
        }
        #endregion

        #region Stop
        /// <summary>
        /// Every step is null-checked, so Stop can run after a failed or absent Start; each host is
        /// aborted before Close.
        /// </summary>
        public void Stop()
        {
            // Для каждого ОСК закрываем Web-сокет
            if (_webSocketClients != null)
            {
                foreach (var socket in _webSocketClients)
                {
                    socket.OnClosing();
                }
            }

            if (_licenseServiceHost != null)
            {
                _licenseServiceHost.Abort();
                _licenseServiceHost.Close();
            }

            if (_fileServiceHost != null)
            {
                _fileServiceHost.Abort();
                _fileServiceHost.Close();
            }

            if (_exchangeServiceHost != null)
            {
                _exchangeServiceHost.Abort();
                _exchangeServiceHost.Close();
            }

            // останавливаем службу резервного копирования
            if (_backupService != null)
                _backupService.Stop();

            // останавливаем службу задач
            if (_tasksService != null)
                _tasksService.StopHeartbeatTimer();

            Logger.WriteLog(">>>>> Service Stopped! (= <<<<<", "Info");
        }
        #endregion

        #region Manual
        public static Task StartAllTasksForce()
        {
            if (_tasksService == null) return null;

            return _tasksService.ExecuteAllTasks(true);
        }
        #endregion
    }
}
