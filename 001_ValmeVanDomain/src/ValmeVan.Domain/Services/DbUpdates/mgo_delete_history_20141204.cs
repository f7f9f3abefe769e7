/*
 * Changes mgo_delete_history.DeleteData to a nullable VARCHAR(1000) placed after EntityType, with
 * no prior check, so it runs on every call.
 */
using System;
using ValmeVan.Domain.Data.EF.Context;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class mgo_delete_history_20141204 : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
                }
                // CHANGE keeps the same name and restates the full definition. Values longer than
                // 1000 characters would not fit the new type.
                MySqlCommand command = new MySqlCommand(@"ALTER TABLE `mgo_delete_history`
	                CHANGE COLUMN `DeleteData` `DeleteData` VARCHAR(1000) NULL DEFAULT NULL AFTER `EntityType`;", cn, tranz);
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
