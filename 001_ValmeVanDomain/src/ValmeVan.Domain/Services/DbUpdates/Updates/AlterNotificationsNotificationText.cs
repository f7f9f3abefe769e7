/*
 * Widens mgo_notifications.NotificationText to a non-null LONGTEXT column within the caller's
 * transaction, announcing itself through the updating event and returning the incoming error text
 * with any failure appended.
 */
using System;
using MySql.Data.MySqlClient;
using System.Data.Entity;
using System.Reflection;
using ValmeVan.Domain.Entities;
using MySql.Data;
using ValmeVan.Resources;

namespace ValmeVan.Domain.Services.DbUpdates.Updates
{
    public class AlterNotificationsNotificationText : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                    updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                // Both statements go in one command: the default is dropped first so the column
                // carries none when its type becomes LONGTEXT, and AFTER keeps it placed after
                // NotificationTypeName.
                var command = new MySqlCommand(@"ALTER TABLE `mgo_notifications`
	                                    ALTER `NotificationText` DROP DEFAULT;
                                    ALTER TABLE `mgo_notifications`
	                                    CHANGE COLUMN `NotificationText` `NotificationText` LONGTEXT NOT NULL AFTER `NotificationTypeName`;
                    ", cn, tranz);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
