using System;
using System.Linq;
using System.Threading.Tasks;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.Notifications;
using Xunit;

namespace ValmeVan.Tests.Tasks
{
    public class TasksServiceTests
    {
        private static readonly string Uvd = Guid.NewGuid().ToString();
        private static readonly string Chop = Guid.NewGuid().ToString();

        private static void InsertArchivedOrg(string uid, DateTime datedo)
        {
            TestDatabase.Execute($"INSERT INTO mgo_ul (UidUl, UidUvd, IsSynced, tiporg, pr_status, datedo, namekrat) VALUES ('{uid}', '{Uvd}', 0, 107, 3, '{datedo:yyyy-MM-dd}', 'Архив')");
        }

        private static long Count(string sql)
        {
            return Convert.ToInt64(TestDatabase.Scalar(sql));
        }

        [Fact]
        public async Task RunWritesNotificationsDeletesOldArchiveAndRunsOnceADay()
        {
            TestDatabase.Recreate();
            string oldArc = Guid.NewGuid().ToString(), recentArc = Guid.NewGuid().ToString(), lateArc = Guid.NewGuid().ToString();
            TestDatabase.Execute($"UPDATE mgo_uvd SET pr_cur = '0'; INSERT INTO mgo_uvd (UidUvd, pr_cur) VALUES ('{Uvd}', '1')");
            TestDatabase.Execute($"INSERT INTO mgo_ul (UidUl, UidUvd, IsSynced, tiporg, pr_status, namekrat, inspector) VALUES ('{Chop}', '{Uvd}', 0, 107, 1, 'ЧОП Тест', 'insp')");
            // периодическая проверка просрочена, паспорта нет
            TestDatabase.Execute($"INSERT INTO mgo_kli (UidKli, UidUl, pr_status, datepp, pr_pasp) VALUES ('{Guid.NewGuid()}', '{Chop}', 1, '{DateTime.Today.AddDays(-10):yyyy-MM-dd}', 0)");
            InsertArchivedOrg(oldArc, DateTime.Today.AddYears(-11));
            InsertArchivedOrg(recentArc, DateTime.Today.AddYears(-3));
            TestDatabase.Execute($"INSERT INTO mgo_address (UidAddr, ParentUid, ParentType, dateot) VALUES ('{Guid.NewGuid()}', '{oldArc}', 2, '2000-01-01')");

            var tasksService = new TasksService();
            await tasksService.ExecuteAllTasks();
            tasksService.StopHeartbeatTimer();

            Assert.Equal(0, Count($"SELECT COUNT(*) FROM mgo_ul WHERE UidUl = '{oldArc}'"));
            Assert.Equal(0, Count($"SELECT COUNT(*) FROM mgo_address WHERE ParentUid = '{oldArc}'"));
            Assert.Equal(1, Count($"SELECT COUNT(*) FROM mgo_ul WHERE UidUl = '{recentArc}'"));
            Assert.Equal(1, Count($"SELECT COUNT(*) FROM mgo_notifications WHERE NotificationTypeName = '{typeof(CheckEmployeesNeyavka)}' AND UidUvd = '{Uvd}' AND NotificationText = '!!! Кол-во сотрудников c истекшим сроком ПП (НЕЯВКА): 1 чел.'"));
            Assert.Equal(1, Count($"SELECT COUNT(*) FROM mgo_notifications WHERE NotificationTypeName = '{typeof(CheckEmployeesNeyavka)}' AND UidUl = '{Chop}' AND Login = 'insp'"));
            Assert.Equal(1, Count($"SELECT COUNT(*) FROM mgo_notifications WHERE NotificationTypeName = '{typeof(CheckPassport)}' AND NotificationText = '!!! Кол-во сотрудников без паспорта: 1 чел.'"));
            long notifications = Count("SELECT COUNT(*) FROM mgo_notifications WHERE Date > NOW() - INTERVAL 1 HOUR");
            Assert.Equal(Count("SELECT COUNT(*) FROM mgo_notifications"), notifications);
            string password = InjectionKernelHelper.Get<SettingsService>().GetSetting("ServicePassword");
            Assert.False(string.IsNullOrEmpty(password));

            // второй запуск в тот же день ничего не делает
            InsertArchivedOrg(lateArc, DateTime.Today.AddYears(-12));
            await tasksService.ExecuteAllTasks();
            tasksService.StopHeartbeatTimer();
            Assert.Equal(1, Count($"SELECT COUNT(*) FROM mgo_ul WHERE UidUl = '{lateArc}'"));
            Assert.Equal(notifications, Count("SELECT COUNT(*) FROM mgo_notifications"));
            Assert.Equal(password, InjectionKernelHelper.Get<SettingsService>().GetSetting("ServicePassword"));
        }
    }
}
