using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Служба резервного копирования: по таймеру проверяет расписание (BackupScheduler) и делает резервные копии;
    /// список резервных копий, восстановление и журнал для клиента (ExchangeService)
    /// </summary>
    public class BackupService
    {
        private const string LogFilePrefix = "backup_";
        private const string LogDateFormat = "yyyy-MM-dd";

        private System.Timers.Timer _timer = new System.Timers.Timer(10 * 60 * 1000); //10 min
        private static object _syncObj = new object();
        private static object _logSyncObj = new object();

        public BackupService()
        {
            _timer.Elapsed += OnTimedEvent;
        }

        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            CheckAndExecuteBackup();
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        /// <summary>
        /// Резервная копия по расписанию, если подошло её время
        /// </summary>
        public bool CheckAndExecuteBackup()
        {
            lock (_syncObj)
            {
                try
                {
                    var scheduler = new BackupScheduler(InjectionKernelHelper.Get<IScheduleRepository>(), InjectionKernelHelper.Get<SettingsService>());
                    return scheduler.CheckAndExecuteBackup(WriteBackupLog);
                }
                catch (Exception ex)
                {
                    WriteBackupLog("Ошибка резервного копирования: " + ex);
                    Logger.WriteLog(ex.ToString(), "Error");
                    return false;
                }
            }
        }

        /// <summary>
        /// Резервные копии в папке резервных копий, новые первыми
        /// </summary>
        public List<BackupInfo> GetAllBackups()
        {
            return new DirectoryInfo(PathHelper.GetBackupsDir()).GetFiles("*" + DumpService.BackupExtension)
                .OrderByDescending(f => f.CreationTime)
                .Select(f => new BackupInfo { BackupName = f.Name })
                .ToList();
        }

        /// <summary>
        /// Восстанавливает базу из резервной копии с именем из GetAllBackups
        /// </summary>
        public bool RestoreBackup(string backupName, Action<string> log)
        {
            if (log == null) log = (m) => { };
            Action<string> logBoth = m => { WriteBackupLog(m); log(m); };
            lock (_syncObj)
            {
                try
                {
                    string path = Path.Combine(PathHelper.GetBackupsDir(), Path.GetFileName(backupName ?? ""));
                    if (!File.Exists(path))
                    {
                        logBoth("Резервная копия не найдена: " + backupName);
                        return false;
                    }
                    new DumpService().RestoreDumpOfMySqlDb(path, logBoth);
                    return true;
                }
                catch (Exception ex)
                {
                    logBoth("Ошибка восстановления резервной копии: " + ex.Message);
                    Logger.WriteLog(ex.ToString(), "Error");
                    return false;
                }
            }
        }

        /// <summary>
        /// Журнал резервного копирования за последние дни
        /// </summary>
        public string GetBackupLogs(int lastDaysCount)
        {
            var fromDate = DateTime.Today.AddDays(-lastDaysCount);
            var result = new StringBuilder();
            lock (_logSyncObj)
            {
                foreach (var file in Directory.GetFiles(PathHelper.GetLogsDir(), LogFilePrefix + "*.txt").OrderBy(f => f))
                {
                    DateTime date;
                    if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file).Substring(LogFilePrefix.Length), LogDateFormat,
                            CultureInfo.InvariantCulture, DateTimeStyles.None, out date) && date >= fromDate)
                    {
                        result.Append(File.ReadAllText(file));
                    }
                }
            }
            return result.ToString();
        }

        private static void WriteBackupLog(string message)
        {
            string line = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " " + message;
            lock (_logSyncObj)
            {
                File.AppendAllText(Path.Combine(PathHelper.GetLogsDir(), LogFilePrefix + DateTime.Now.ToString(LogDateFormat) + ".txt"),
                    line + Environment.NewLine);
            }
        }
    }
}
