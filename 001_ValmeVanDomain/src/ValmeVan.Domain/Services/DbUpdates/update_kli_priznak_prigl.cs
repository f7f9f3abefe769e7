/*
 * Adds a pr_prigl bit flag to mgo_kli when information_schema shows that the given schema lacks
 * it, and reports the class name to the updating handler before altering. Both commands run on the
 * supplied transaction, and an exception is appended to the returned error text.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_Kli_Priznak_Prigl : IDbUpdate
    {


        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {


                var cm = new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_kli' 
                        and column_name =  'pr_prigl'", cn, tranz);
                cm.Parameters.AddWithValue("@database", database);

                if (Int32.Parse(cm.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // NOT NULL with DEFAULT 0 gives every existing client row the value 0, so the
                    // ALTER also works on a table that already holds data.
                    new MySqlCommand(String.Format(@"ALTER TABLE `mgo_kli` ADD COLUMN `pr_prigl` BIT(1) NOT NULL DEFAULT 0;"), cn, tranz).ExecuteNonQuery();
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
