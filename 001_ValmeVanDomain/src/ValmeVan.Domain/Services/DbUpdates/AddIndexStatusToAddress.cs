/*
 * Adds a composite index on mgo_address over (pr_status, DateStatus) only when no index named
 * Index_pr_status exists yet. Progress is reported through the optional updating handler, and any
 * failure is added to the returned error text instead of being thrown.
 */
using System;

using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    internal class AddIndexStatusToAddress : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //check if need
                MySqlCommand cmd = new MySqlCommand(@"
                     SHOW INDEX FROM mgo_address FROM `" + (database ?? string.Empty).Replace("`", "``") + @"` WHERE 
                     key_name='Index_pr_status'",
                    cn, tranz);

                // SHOW INDEX returns one row per indexed column, so the existing two-column index
                // yields 2; only zero triggers creation.
                int rowCount = 0;
                MySqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    rowCount++;
                }
                reader.Close();

                if (rowCount <= 0)
                {
                    if (updating != null)
                    {
                        // The event carries this class's name and fires only when the index is
                        // about to be created.
                        updating(null, new DbUpdatesService.UpdateInformation(MethodInfo.GetCurrentMethod().DeclaringType.Name));
                    }

                    new MySqlCommand(@"ALTER TABLE `mgo_address` ADD INDEX `Index_pr_status`(`pr_status`, `DateStatus`);", cn, tranz).ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                errors = errors + "Ошибка обновления: " + ex + Environment.NewLine;
            }
            return errors;
        }
    }
}
