/*
 * Adds a can_read bit column to mgo_workers when the given schema lacks it. It reports the class
 * name to the updating handler first, and any exception is appended to the returned error text.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_mgo_workers_can_read : IDbUpdate
    {


        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {


                var cm = new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_workers' 
                        and column_name =  'can_read';", cn, tranz);
                cm.Parameters.AddWithValue("@database", database);

                if (Int32.Parse(cm.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // DEFAULT b'1' sets the flag to 1 for every existing worker row and for
                    // inserts that omit it. The table name is not qualified, so it resolves
                    // against the connection's current database.
                    new MySqlCommand(String.Format(@"ALTER TABLE `mgo_workers` ADD COLUMN `can_read` BIT(1) NOT NULL DEFAULT b'1';"), cn, tranz).ExecuteNonQuery();
                }
            }



            catch (Exception e)
            {
                errors = errors + "Ошибка обновления: " + e.ToString() + Environment.NewLine;
            }
            return errors;


        }

    }
}
