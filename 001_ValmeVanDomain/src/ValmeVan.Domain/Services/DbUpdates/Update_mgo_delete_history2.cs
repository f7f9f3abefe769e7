/*
 * Removes the `KeyOrg` column from `mgo_delete_history` if the schema still has it, the reverse of
 * the neighbouring updates, which add what is missing.
 */
using AutoUpdaterDotNET;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services.DatabaseService;
using ValmeVan.Domain.Utility;
using System;

using System.Linq;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_mgo_delete_history2 : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //Проверка, есть ли колонка «KeyOrg»
                string sql = @"select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_delete_history' and column_name='KeyOrg'";


                var command = new MySqlCommand(sql, cn, tranz);
                command.Parameters.AddWithValue("@database", database);
                var count = int.Parse(command.ExecuteScalar().ToString());
                // The test is inverted: a count above zero means the column is present and must be
                // dropped. Once it is dropped the count is 0, so later runs do nothing. If the
                // table itself is absent the count is also 0 and nothing happens.
                if (count > 0)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    new MySqlCommand(@"ALTER TABLE `mgo_delete_history` 
                            DROP COLUMN `KeyOrg`;", cn, tranz).ExecuteNonQuery();
                }


            }
            catch (Exception e)
            {
                // Errors are appended to the returned text, not thrown.
                errors = errors + "Ошибка обновления: " + e.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
