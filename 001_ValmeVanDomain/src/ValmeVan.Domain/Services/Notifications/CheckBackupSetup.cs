/*
 * Checks the stored "BackupScheduler" setting and writes one warning when it is missing or holds a
 * disabled flag. ExecuteTask picks which of two messages applies, and ResultWrite attaches the
 * current mgo_uvd id and passes the text to the shared NotificationsDbWriterService. Both messages
 * start with "!!!", which NotificationsInDbCheckService requires before it shows a notification.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckBackupSetup : IMyTask
    {
        private NotificationsDbWriterService _notificationWriter;
        public CheckBackupSetup(NotificationsDbWriterService notificationWriter)
        {
            _notificationWriter = notificationWriter;
        }
        public void ExecuteTask()
        {
            var uvdRepos = InjectionKernelHelper.Get<IUvdRepository>();

            var settings = InjectionKernelHelper.Get<SettingsService>();
            var settingsBackup = settings.GetSetting("BackupScheduler");
            // An empty or whitespace-only value counts as never configured, and the early return
            // keeps the enabled check below from running on it.
            if (string.IsNullOrWhiteSpace(settingsBackup))
            {
                string result = "!!! Рекомендуется настроить резервное копирование." + Environment.NewLine +
                                    "Данная настройка находится в меню" + Environment.NewLine +
                                    "\"Настройки\" -> \"Резервное копирование\" (admin)";
                ResultWrite(result, uvdRepos);
                return;
            }
            // The stored XML is matched as raw text, not parsed, so only this exact substring
            // triggers the second warning.
            if (settingsBackup.Contains("<IsEnabled>false</IsEnabled>"))
            {
                string result = "!!! Рекомендуется включить резервное копирование." + Environment.NewLine +
                                    "Данная настройка находится в меню" + Environment.NewLine +
                                    "\"Настройки\" -> \"Резервное копирование\" (admin)";
                ResultWrite(result, uvdRepos);
            }
        }

        private void ResultWrite(string result, IUvdRepository uvdRepos)
        {
            // The first mgo_uvd with pr_cur equal to "1" supplies the id; if there is none, the
            // notification is written with a null mgo_uvd id.
            mgo_uvd uvd = uvdRepos.Entities.FirstOrDefault(u => u.pr_cur == "1");
            Guid? uvdGuid = uvd?.UidUvd;
            _notificationWriter.Write(this.GetType().ToString(), result, "", null, uvdGuid);
        }
    }
}
