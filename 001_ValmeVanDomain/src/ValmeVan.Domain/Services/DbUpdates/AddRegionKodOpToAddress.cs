/*
 * Adds the `KodRegion` and `KodPoliceDep` columns to `mgo_address` in one ALTER, behind an
 * information_schema lookup so the change happens once. Progress is reported through updating
 * before the ALTER, and failures are appended to errors instead of being thrown.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Models;

using System.Reflection;
using System.Xml.Serialization;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddRegionKodOpToAddress : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try {
                const string sCreateLogInTable = @"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_address' 
                        and column_name =  'KodRegion'";
                MySqlCommand cerr = new MySqlCommand(sCreateLogInTable, cn, tranz);
                cerr.Parameters.AddWithValue("@database", database);
                // count(*) comes back as a numeric object, so it is converted to text and parsed.
                // Only `KodRegion` is checked: a count of 1 means both columns are taken as
                // present and nothing runs, while a count of 0 adds both together.
                int nCount = int.Parse(cerr.ExecuteScalar().ToString());

                if (nCount <= 0)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }

                    var cmddd = new MySqlCommand(@"ALTER TABLE `mgo_address` ADD COLUMN `KodRegion` CHAR(5), ADD COLUMN `KodPoliceDep` VARCHAR(10);", cn, tranz);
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
