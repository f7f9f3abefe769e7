using System;
using System.IO;
using System.Linq;
using CoreT;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using Xunit;

namespace ValmeVan.Tests.Tasks
{
    public class BackupTests
    {
        private static BackupScheduler NewScheduler()
        {
            return new BackupScheduler(InjectionKernelHelper.Get<IScheduleRepository>(), InjectionKernelHelper.Get<SettingsService>());
        }

        [Fact]
        public void BackupIsListedAndRestoresTheDatabase()
        {
            TestDatabase.EnsureCreated();
            var settings = InjectionKernelHelper.Get<SettingsService>();
            var backupService = new BackupService();
            settings.SetSetting("BackupTest", "до копии");
            // имя копии - с точностью до минуты: копии прошлых тестов убираются
            foreach (var file in Directory.GetFiles(PathHelper.GetBackupsDir())) File.Delete(file);

            Assert.True(NewScheduler().MakeBackup(999, m => { }, false));
            var created = backupService.GetAllBackups().Select(b => b.BackupName).Single();
            Assert.EndsWith(".rcp", created);

            settings.SetSetting("BackupTest", "после копии");
            TestDatabase.Execute("DELETE FROM mgo_settings WHERE PropertyName = 'BackupScheduler'");
            Assert.True(backupService.RestoreBackup(created, m => { }));

            Assert.Equal("до копии", InjectionKernelHelper.Get<SettingsService>().GetSetting("BackupTest"));
            Assert.False(string.IsNullOrEmpty(InjectionKernelHelper.Get<SettingsService>().GetSetting("BackupScheduler")));
            Assert.Contains("База восстановлена из " + created, backupService.GetBackupLogs(30));
            Assert.False(backupService.RestoreBackup("нет такой.rcp", m => { }));
        }

        [Fact]
        public void ScheduleMakesBackupOnlyOnADayThatIsOn()
        {
            TestDatabase.EnsureCreated();
            TestDatabase.Execute("DELETE FROM mgo_schedule");
            var settings = InjectionKernelHelper.Get<SettingsService>();
            var backupService = new BackupService();
            var schedule = new BackupSettings { IsEnabled = true, LastBackupsCount = 999, BackupHour = 0 };
            settings.SetSetting("BackupScheduler", TXmlUtility.Obj2XmlStr(schedule));
            int count = backupService.GetAllBackups().Count;

            // все дни выключены
            Assert.False(backupService.CheckAndExecuteBackup());
            Assert.Equal(count, backupService.GetAllBackups().Count);

            // сегодняшний день включён: одна копия, повторная проверка ничего не делает
            typeof(BackupSettings).GetProperty("Is" + DateTime.Today.DayOfWeek.ToString().Substring(0, 2) + "On").SetValue(schedule, true);
            settings.SetSetting("BackupScheduler", TXmlUtility.Obj2XmlStr(schedule));
            Assert.True(backupService.CheckAndExecuteBackup());
            Assert.False(backupService.CheckAndExecuteBackup());
            Assert.Equal(count + 1, backupService.GetAllBackups().Count);
            Assert.Equal(1L, Convert.ToInt64(TestDatabase.Scalar("SELECT COUNT(*) FROM mgo_schedule WHERE Name = 'Backup'")));
        }
    }
}
