/*
 * Adds a non-null BIT(1) `can_full` flag to `mgo_workers` and seeds it from `can_write_delete`,
 * only when information_schema shows the column is absent from the given schema. Both statements
 * go in one command on cn within tranz.
 */
using System;

using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    internal class AddToWorkersCanFull : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //check if need
                if (int.Parse(new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_workers' 
                        and column_name =  'can_full';", cn, tranz) { Parameters = { new MySqlParameter("@database", database) } }.ExecuteScalar().ToString()) <= 0)
                {
                    // Reported only when the column is about to be created.
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodInfo.GetCurrentMethod().DeclaringType.Name));
                    }

                    // Without the UPDATE every worker would keep the b'0' default. The copy means
                    // a worker with can_write_delete set also gets can_full set.
                    new MySqlCommand(@"ALTER TABLE `mgo_workers` ADD COLUMN `can_full` BIT(1) NOT NULL DEFAULT b'0';
                        UPDATE mgo_workers SET can_full = can_write_delete;"
                        , cn, tranz).ExecuteNonQuery();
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
