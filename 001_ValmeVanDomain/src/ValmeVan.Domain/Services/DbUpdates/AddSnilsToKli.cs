/*
 * Adds a `snils` VARCHAR(20) column to `mgo_kli` once, with a check-then-alter step. An
 * information_schema count decides whether to act, the updating handler hears the class name, and
 * exceptions become text in errors.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;

using System.Reflection;
using System.Xml.Serialization;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddSnilsToKli : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try {
                const string sCreateLogInTable = @"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_kli' 
                        and column_name =  'snils'";
                MySqlCommand cerr = new MySqlCommand(sCreateLogInTable, cn, tranz);
                // The schema name is passed as a parameter, so the count covers only the target
                // database and not another schema that holds a table of the same name.
                cerr.Parameters.AddWithValue("@database", database);
                int nCount = int.Parse(cerr.ExecuteScalar().ToString());

                // A count of 0 means the column is absent and is added; any positive count skips
                // the ALTER, so repeated runs do nothing.
                if (nCount <= 0)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }

                    var cmddd = new MySqlCommand(@"ALTER TABLE `mgo_kli` 
                                ADD COLUMN `snils` VARCHAR(20);
                                ", cn, tranz);
                    cmddd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + System.Environment.NewLine;
            }
            return errors;
        }

    }
}
