/*
 * Adds the nullable TINYINT UNSIGNED column prog_type to mgo_uvd when information_schema shows it
 * missing from the given schema. The count query binds the schema name, and the ALTER runs only
 * for zero. The caller's connection and transaction carry both commands, the listener is told the
 * class name first, and exceptions are appended to the returned error text.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_mgo_uvd_prog_type : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                var countCommand = new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_uvd' 
                        and column_name =  'prog_type'", cn, tranz);
                countCommand.Parameters.AddWithValue("@database", database);
                // The parsed count is compared with 0; any positive value skips the ALTER.
                if (int.Parse(countCommand.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null) updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
                    // TINYINT UNSIGNED holds 0 to 255. DEFAULT NULL leaves every existing row's
                    // prog_type empty.
                    var addComand = new MySqlCommand("ALTER TABLE `mgo_uvd` ADD COLUMN `prog_type`TINYINT UNSIGNED NULL DEFAULT NULL;", cn, tranz);
                    addComand.ExecuteNonQuery();
                }

            }
            catch (Exception e)
            {
                errors += "Ошибка обновления: " + e.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
