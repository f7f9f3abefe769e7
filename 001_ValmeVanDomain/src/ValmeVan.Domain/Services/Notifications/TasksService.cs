/*
 * Runs a fixed list of IMyTask checks, at most once per 24 hours unless forced. A 30-minute timer
 * calls ExecuteAllTasks, which returns a do-nothing task when LastTaskRunDatetime is under 24
 * hours old. A static flag guarded by a lock lets only one run be active at a time; the timer is
 * paused while RunAllTasks works on a background task. RunAllTasks deletes each check's earlier
 * notifications and then runs it, in list order. When the run ends, whether it succeeded or
 * failed, the flag is cleared and the timer restarted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Aldaza.LicenseService;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services.Notifications
{
    public class TasksService
    {
        private List<IMyTask> _notifications;
        /// <summary>
        /// These fields are resolved through InjectionKernelHelper when the instance is created, so
        /// every check shares one notification writer.
        /// </summary>
        private SettingsService _settingsService = new SettingsService(InjectionKernelHelper.Get<ISettingsRepository>());
        private NotificationsDbWriterService _notificationWriter = InjectionKernelHelper.Get<NotificationsDbWriterService>();
        private BackupService _backupService = InjectionKernelHelper.Get<BackupService>();

        private System.Timers.Timer _timer = new System.Timers.Timer(30 * 60 * 1000); //30 min
        private List<BackgroundWorker> _workers = new List<BackgroundWorker>();

        /// <summary>
        /// Static, so the lock and the running flag are shared by every TasksService instance, not
        /// held per object.
        /// </summary>
        private static object _syncObj = new object();
        private static bool _taskStarted = false;

        public TasksService()
        {
            _timer.Elapsed += OnTimedEvent;

            // The list is fixed here, and its order is the order of cleaning and running; for
            // example, CheckBackupSetup always runs before CheckEmployeesNeyavka.
            _notifications = new List<IMyTask>()
            {
                new UpdatePasswordForEdit(_notificationWriter),
                new CheckDeleteFromTmp(_notificationWriter),
                new CheckDeleteUpdateHistory(_notificationWriter),
                new CheckIncorrectInfo(_notificationWriter),
                new CheckDeleteErrorInf(_notificationWriter),
                new CheckDeleteArcUl10y(_notificationWriter),
                new CheckDeleteArcUl5y(_notificationWriter),
                new CheckDeleteArcOhrObj10y(_notificationWriter),
                new CheckDeleteArcOhrObj5y(_notificationWriter),
                new CheckDeleteArcKli10y(_notificationWriter),
                new CheckDeleteArcKli5y(_notificationWriter),
                new CheckRecalcPriznakUl(_notificationWriter),
                new CheckRecalcPriznakKli(_notificationWriter),
                new CheckRecalcPriznakOhrObj(_notificationWriter),
                new CheckBackupSetup(_notificationWriter),
                new CheckEmployeesPpOneMonth(_notificationWriter),
                new CheckEmployeesNeyavka(_notificationWriter),
                new CheckEmployeesRegistration(_notificationWriter),
                new CheckEmployeesNoRank(_notificationWriter),
                new CheckPassport(_notificationWriter),
                new CheckKontrOtstrel(_notificationWriter),
                new CheckEmploeesObjects(_notificationWriter),
                new CheckRezultProvUl(_notificationWriter),
                new CheckCountGuns(_notificationWriter),
            };
        }

        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            ExecuteAllTasks();
        }

        public void StartHeartbeatTimer()
        {
            _timer.Start();
        }

        public void StopHeartbeatTimer()
        {
            _timer.Stop();
        }

        public Task ExecuteAllTasks(bool force = false)
        {
            if (!force)
            {
                DateTime lastTaskRunDatetime = _settingsService.LastTaskRunDatetime;
                // For example, a last run 23 hours ago returns a do-nothing task; at 25 hours the
                // run goes ahead; force skips this test.
                if ((DateTime.Now - lastTaskRunDatetime).TotalHours < 24)
                {
                    return Task.Factory.StartNew(() => { return; });
                }
            }
            lock (_syncObj)
            {
                // A call made while a run is in progress also gets a do-nothing task, even with
                // force set.
                if (_taskStarted) { return Task.Factory.StartNew(() => { return; }); }
                _taskStarted = true;
            }
            // The timer is stopped so it cannot fire during a long run; the continuation below
            // starts it again.
            StopHeartbeatTimer();

            var task = Task.Factory.StartNew(() =>
            {
                try {
                    RunAllTasks();
                    // Stored only after every task has finished without an exception; after a
                    // failure the old value stays, so a later timer tick can start a new run.
                    _settingsService.LastTaskRunDatetime = _settingsService.DefaultLastTaskRunDatetime;
                }
                catch (Exception e) {
                    Logger.WriteLog(e.ToString(), "Error");
                    // Rethrowing leaves the returned task faulted for callers that wait on it; the
                    // continuation still runs.
                    throw;
                }
            });
            // ContinueWith runs after success and after a fault alike, so the flag is reset and
            // the timer restarted in both cases.
            task.ContinueWith((tt => {
                lock (_syncObj)
                {
                    _taskStarted = false;
                }
                StartHeartbeatTimer();
            }));
            return task;
        }

        private void RunAllTasks()
        {
            foreach (IMyTask task in _notifications)
            {
                var taskType = task.GetType();
                // Deleting this task's earlier rows first keeps one set of results per task; if
                // ExecuteTask throws, its old rows are already gone and the tasks after it in the
                // list do not run.
                _notificationWriter.CleanNotificationsForType(taskType);
                task.ExecuteTask();
            }
        }
    }
}
