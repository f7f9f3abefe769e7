using System;
using System.IO;
using System.Linq;
using CoreT;
using Ionic.Zip;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services
{
    public class BackupScheduler
    {
        private const string ScheduleName = "Backup";
        private IScheduleRepository _scheduleRepository;
        private SettingsService _settingsService;

        public BackupScheduler(IScheduleRepository scheduleRepository, SettingsService settingsService)
        {
            _scheduleRepository = scheduleRepository;
            _settingsService = settingsService;
        }

        public bool CheckAndExecuteBackup(Action<string> log)
        {
            bool result = false;
            if (log == null) log = (m) => { };
            // прочитать настройки
            string settingsXmlStr = _settingsService.GetSetting("BackupScheduler");
            if (String.IsNullOrEmpty(settingsXmlStr))
            {
                return result;
            }
            BackupSettings settings = TXmlUtility.XmlStr2Obj<BackupSettings>(settingsXmlStr);
            if (settings == null)
            {
                // расписание не настроено
                return result;
            }
            // получено расписание из настроек
            if (!settings.IsEnabled)
            {
                // автобэкап выключен
                return result;
            }
            // вот тут надо считать текущяу дату и выяснить какое расписание бэкапа актуально сейчас
            var now = DateTime.Now;
            // получить список последних бэкапов
            DateTime lastBackupDate = _scheduleRepository.Entities.Where(s => s.Name == ScheduleName).Select(s => s.Date).ToList().DefaultIfEmpty(DateTime.MinValue).Max();
            // составить список бэкапов которые должны были бы быть за последние 7 дней
            bool isBackupOnNow = false;
            DateTime actualScheduleBackupDate = DateTime.MinValue;
            for (int i = 0; i >= -7; i--)
            {
                var date = now.AddDays(i);
                var day = date.DayOfWeek;
                if (date.Date == now.Date && date.Hour < settings.BackupHour) continue;  // за этот день сам бэкап ещё не случился
                switch (day)
                {
                    case DayOfWeek.Monday:
                        isBackupOnNow = settings.IsMoOn;
                        break;
                    case DayOfWeek.Tuesday:
                        isBackupOnNow = settings.IsTuOn;
                        break;
                    case DayOfWeek.Wednesday:
                        isBackupOnNow = settings.IsWeOn;
                        break;
                    case DayOfWeek.Thursday:
                        isBackupOnNow = settings.IsThOn;
                        break;
                    case DayOfWeek.Friday:
                        isBackupOnNow = settings.IsFrOn;
                        break;
                    case DayOfWeek.Saturday:
                        isBackupOnNow = settings.IsSaOn;
                        break;
                    case DayOfWeek.Sunday:
                        isBackupOnNow = settings.IsSuOn;
                        break;
                }
                if (isBackupOnNow)
                {
                    actualScheduleBackupDate = new DateTime(date.Year, date.Month, date.Day, (int)settings.BackupHour, 0, 0);
                    break; // самый близкий день в который должен быть бэкап - найден
                }
            }

            if (!isBackupOnNow) // доступ к бэкапу не разрешён - выходим с false
            {
                return result; // проверять временной диапазон смысла нет
            }
            // на этот день должен быть бэкап.
            // если последний бэкап был ДО расписания - надо делать новый
            // если после или равно расписанию (время вполовину 20, а мы в 20:30) то пропускаем
            if (lastBackupDate >= actualScheduleBackupDate)
            {
                return result;
            }
            // по расписанию бэкап должен был быть после последнего, т.е. сейчас прошли его время.
            // нужно сделать бэкап
            result = MakeBackup(settings.LastBackupsCount, log);
            return result;
        }

        public bool MakeBackup(int lastBackupsCount, Action<string> log, bool  writeInSchedule = true)
        {
            DateTime now = DateTime.Now;

            string backUpDir = PathHelper.GetBackupsDir();

            // удаление старых бэкапов
            var filesInBackupDir = new DirectoryInfo(backUpDir);
            var bu = filesInBackupDir.GetFiles("*.rcp").OrderByDescending(f => f.CreationTime);
            int i = 1;
            foreach (var u in bu)
            {
                
                if (i > lastBackupsCount)
                {
                    u.Delete();
                }
                i++;
            }
            // удалены старые бэкапы

            ulong needBytes = 2;
            ulong freeBytes = 0;
            bool isSucceeded = DriveHelper.DriveFreeBytes(backUpDir, out freeBytes);
            // проверяем, чтобы было свободно хотя бы 2 ГБ
            ulong fGb = freeBytes / 1024 / 1024 / 1024;
            if (isSucceeded && fGb < needBytes)
            {
                log($"Невозможно создать бекап. Для создания бекапа на диске должно быть свободно хотя бы {needBytes} Гб.");
                return false;
            }

            DumpService dumpService = new DumpService();
            dumpService.CreateDumpOfMySqlDb(m =>
            {
                log(m);
            }, true, false, backUpDir);

            // записать
            if (writeInSchedule)
            {
                _scheduleRepository.AddOrUpdateEntityNoHistory(new mgo_schedule { Id = Guid.NewGuid(), Date = now, Name = ScheduleName });
            }
            return true;
        }
    }
}
