/*
 * Redefines `mgo_doc`.`dt_status` as a nullable DATETIME placed after `doc_status`. It runs on
 * each call without a check, after raising the updating event, and errors go into the returned
 * text.
 */
using System;
using System.Reflection;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    internal class ChangeDocDtStatusToDateTime : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(MethodInfo.GetCurrentMethod().DeclaringType.Name));
                }

                // CHANGE COLUMN with the same name sets the type and, through AFTER, also moves
                // the column to sit right after `doc_status`.
                new MySqlCommand(@"ALTER TABLE `mgo_doc` 
                    CHANGE COLUMN `dt_status` `dt_status` DATETIME NULL DEFAULT NULL AFTER `doc_status`;
                    "
                    , cn, tranz).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors = errors + "Ошибка обновления: " + ex + Environment.NewLine;
            }
            return errors;
        }
    }
}
