/*
 * Seeds a default BackupScheduler row in mgo_settings when none exists. It counts matching rows in
 * the named schema and, if the count is zero, raises the updating event and inserts an XML value.
 * Any exception is appended to the incoming errors text, which is returned.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddBackupSchedulerToSetting : IDbUpdate
    {
        public string Execute(
            string errors,
            MySqlConnection cn,
            string database,
            EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // The schema name is formatted into the SQL with backticks doubled, so a`b becomes
                // `a``b`. A null database becomes an empty name.
                var checkColumn = int.Parse(new MySqlCommand(string.Format(@"
                        select count(*) from `{0}`.`mgo_settings` where  PropertyName='BackupScheduler'", (database ?? string.Empty).Replace("`", "``")), cn, tranz).ExecuteScalar().ToString()) > 0;

                if (!checkColumn)
                {
                    if (updating != null) updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // The stored XML turns backups on, keeps the last three, runs on every day but
                    // Monday, and sets hour 4.
                    new MySqlCommand(@"INSERT INTO `mgo_settings` (`PropertyName`, `PropertyValue`) VALUES
	('BackupScheduler', '<?xml version=\'1.0\' encoding=\'utf - 16\'?>\r\n<BackupSettings>\r\n  <IsEnabled>true</IsEnabled>\r\n  <LastBackupsCount>3</LastBackupsCount>\r\n  <IsMoOn>false</IsMoOn>\r\n  <IsTuOn>true</IsTuOn>\r\n  <IsWeOn>true</IsWeOn>\r\n  <IsThOn>true</IsThOn>\r\n  <IsFrOn>true</IsFrOn>\r\n  <IsSaOn>true</IsSaOn>\r\n  <IsSuOn>true</IsSuOn>\r\n  <BackupHour>4</BackupHour>\r\n</BackupSettings>');", cn, tranz).ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }

            return errors;
        }
    }
}
