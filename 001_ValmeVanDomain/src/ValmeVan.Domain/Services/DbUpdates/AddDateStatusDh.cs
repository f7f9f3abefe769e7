/*
 * Adds a nullable DATETIME column DateStatus to mgo_dh, after checking information_schema for the
 * given database so the ALTER runs at most once; the incoming errors text is returned, extended by
 * any exception raised here.
 */
using System;
using System.Linq;
using System.Reflection;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddDateStatusDh : IDbUpdate
    {
        public string Execute(string errors, MySql.Data.MySqlClient.MySqlConnection cn,
            string database, EventHandler<DbUpdatesService.UpdateInformation> updating,
            MySqlTransaction tranz)
        {
            try
            {
                var checkCommand = new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_dh' 
                        and column_name =  'DateStatus'", cn, tranz);
                checkCommand.Parameters.AddWithValue("@database", database);
                if (int.Parse(checkCommand.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                    {
                        // кидаем процент обновления
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }

                    new MySqlCommand(@"ALTER TABLE `mgo_dh` ADD COLUMN `DateStatus` DATETIME;",
                            cn, tranz).ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Every exception, including a rejected ALTER, becomes one line holding the full
                // exception text, added to the incoming errors string; the method then returns
                // normally so the caller can keep collecting errors across updates.
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }

            return errors;
        }
    }
}
