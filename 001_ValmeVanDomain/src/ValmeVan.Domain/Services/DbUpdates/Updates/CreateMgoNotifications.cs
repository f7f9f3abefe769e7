/*
 * Creates the mgo_notifications table on the caller's connection and transaction only when the
 * target schema lacks it. A column count from information_schema decides whether to act, the
 * updating event fires only when creation is about to run, and any exception is appended to the
 * returned error text.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data.Entity;
using System.Reflection;
using ValmeVan.Domain.Entities;
using MySql.Data;
using ValmeVan.Resources;

namespace ValmeVan.Domain.Services.DbUpdates.Updates
{
    public class CreateMgoNotifications : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // Counts the table's columns in the given schema: a missing table yields 0 and
                // triggers creation, while an existing seven-column table yields 7 and the update
                // is skipped without raising updating.
                var checkCommand = new MySqlCommand(@"select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_notifications'", cn, tranz);
                checkCommand.Parameters.AddWithValue("@database", database);
                if (int.Parse(checkCommand.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    // CHAR(36) keys fit a GUID in its 36-character string form; UidUvd and UidUl
                    // are indexed for lookups by those ids.
                    var command = new MySqlCommand(@"CREATE  TABLE `mgo_notifications` (
                            `Uid` CHAR(36) NOT NULL,
							`UidUvd` CHAR(36) NULL DEFAULT NULL,
							`UidUl` CHAR(36) NULL DEFAULT NULL,
							`Date` DATETIME NOT NULL,
							`Login` CHAR(20) NULL DEFAULT NULL,
							`NotificationTypeName` VARCHAR(50) NOT NULL,
							`NotificationText` VARCHAR(255) NOT NULL,
							PRIMARY KEY (`UId`),
							INDEX `Index_UidUvd` (`UidUvd`),
							INDEX `Index_UidUl` (`UidUl`) ) ENGINE = InnoDB;", cn, tranz);
                    command.ExecuteNonQuery();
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
