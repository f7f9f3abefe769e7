/*
 * Creates the mgo_update_history table with no existence check. Each row stores a property name
 * with its old and new values for one entity. If the table already exists, the CREATE fails and
 * the exception is appended to errors.
 */
using System;
using ValmeVan.Domain.Data.EF.Context;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class mgo_update_history_20150114 : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
                }
                // tm defaults to the insert time and is refreshed by MySQL on each update of the
                // row. The old and new values are TEXT and may be NULL, and UId must be supplied
                // by the writer.
                MySqlCommand command = new MySqlCommand(@"CREATE  TABLE `mgo_update_history` (
                        `UId` CHAR(36) NOT NULL ,
                        `tm` TIMESTAMP NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP , 
                        `EntityTypeName` VARCHAR(50) NOT NULL ,
                        `EntityUid` CHAR(36) NOT NULL ,
                        `PropertyName` VARCHAR(145) NOT NULL ,
                        `PropertyOldValue` TEXT NULL ,
                        `PropertyNewValue` TEXT NULL ,

                        PRIMARY KEY (`UId`) )
                        ENGINE = InnoDB;", cn);
                command.ExecuteNonQuery();

            }
            catch (Exception exc)
            {
                errors += "Ошибка обновления: " + exc + Environment.NewLine;
            }
            return errors;
        }
    }
}
