using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.Notifications;
using Xunit;

namespace ValmeVan.Tests.Tasks
{
    public class NotificationsInDbCheckServiceTests
    {
        private static void InsertNotification(string type, string text, string login, DateTime date)
        {
            TestDatabase.Execute($"INSERT INTO mgo_notifications (Uid, Date, Login, NotificationTypeName, NotificationText) VALUES ('{Guid.NewGuid()}', '{date:yyyy-MM-dd HH:mm:ss}', '{login}', '{type}', '{text}')");
        }

        [Fact]
        public void FindsNotificationsNewerThanWorkersLastReading()
        {
            TestDatabase.EnsureCreated();
            TestDatabase.Execute("DELETE FROM mgo_notifications; DELETE FROM mgo_workers WHERE login IN ('reader', 'other')");
            DateTime lastRead = DateTime.Now.AddHours(-1), fresh = DateTime.Now.AddMinutes(-5);
            TestDatabase.Execute($"INSERT INTO mgo_workers (uid, login, TimeLastReadingNotice) VALUES ('{Guid.NewGuid()}', 'reader', '{lastRead:yyyy-MM-dd HH:mm:ss}')");
            InsertNotification("Old", "!!! прочитано", "reader", lastRead.AddMinutes(-1));
            InsertNotification("Mine", "!!! для reader", "reader", fresh);
            InsertNotification("All", "!!! для всех", "", fresh);
            InsertNotification("Other", "!!! для other", "other", fresh);
            InsertNotification("Plain", "без отметки", "reader", fresh);

            ProgramContext.CurrentUser = new mgo_workers { login = "reader" };
            var shown = new List<string>();
            var service = InjectionKernelHelper.Get<NotificationsInDbCheckService>();
            service.Init(text => { lock (shown) shown.Add(text); });
            // первая проверка идёт через минуту после Init; она отмечает время чтения у работника
            for (int i = 0; i < 100 && Convert.ToDateTime(TestDatabase.Scalar("SELECT TimeLastReadingNotice FROM mgo_workers WHERE login = 'reader'")) < fresh.AddSeconds(-1); i++)
                Thread.Sleep(1000);
            service.Stop();

            Assert.Equal(new[] { "!!! для reader", "!!! для всех" }, shown.OrderBy(s => s, StringComparer.Ordinal).ToArray());
            Assert.Equal(new[] { "All", "Mine" }, service.AllMessages.Keys.OrderBy(k => k).ToArray());
            Assert.Equal(fresh.ToString("yyyy-MM-dd HH:mm:ss"),
                Convert.ToDateTime(TestDatabase.Scalar("SELECT TimeLastReadingNotice FROM mgo_workers WHERE login = 'reader'")).ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }
}
