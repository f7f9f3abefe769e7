/*
 * Adds three indexes to mgo_delete_history (on Date, KeyOvd and Login) when SHOW INDEX finds no
 * index named Index_date in the given schema. The rows returned by SHOW INDEX are counted with a
 * reader instead of a scalar query. Updating is raised with the class name before the ALTER, and
 * any exception is appended to the returned errors.
 */
using System;
using ValmeVan.Domain.Data.EF.Context;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_index_mgo_delete_history : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // The schema name is wrapped in backticks with inner backticks doubled; a null
                // database becomes an empty name. SHOW INDEX returns one row per indexed column,
                // so the count here is the number of columns in Index_date.
                var query = new MySqlCommand(@"
                     SHOW INDEX FROM mgo_delete_history FROM `" + (database ?? string.Empty).Replace("`", "``") + @"` WHERE 
                     key_name='Index_date'", cn, tranz);
                var cnt = 0;
                var reader = query.ExecuteReader();
                while (reader.Read())
                {
                    cnt += 1;
                }
                // The reader must be closed before the ALTER, because MySql Connector allows only
                // one open reader per connection.
                reader.Close();

                // Zero rows means Index_date does not exist. Any positive count skips the whole
                // update.
                var need_update = cnt == 0;

                if (need_update)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // Only Index_date was checked, and all three indexes are added in one ALTER.
                    // If Index_date already exists, none of them is added.
                    var command = new MySqlCommand(@"ALTER TABLE `mgo_delete_history`
                                            ADD INDEX `Index_date`(`Date`)
                                            ,ADD INDEX `Index_keyovd`(`KeyOvd`)
                                            ,ADD INDEX `Index_login`(`Login`);", cn, tranz);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exc)
            {
                errors += "Ошибка обновления: " + exc + Environment.NewLine;
            }
            return errors;
        }
    }
}
