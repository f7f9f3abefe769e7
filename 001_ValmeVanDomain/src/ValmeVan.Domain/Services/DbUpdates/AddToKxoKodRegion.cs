/*
 * Adds a nullable `KodRegion` CHAR(5) column and an index on it to `mgo_kxo`, but only when
 * information_schema shows the column missing.
 */
using System;
using MySql.Data.MySqlClient;

using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddToKxoKodRegion : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try {
                string sCheck = @"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_kxo' 
                        and column_name =  'KodRegion'";
                MySqlCommand cerr = new MySqlCommand(sCheck, cn, tranz);
                cerr.Parameters.AddWithValue("@database", database);
                int nCount = int.Parse(cerr.ExecuteScalar().ToString());

                if (nCount <= 0)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }

                    // Column and index are created in one ALTER, so they appear together. The
                    // guard checks only the column, so if the column exists the index is not
                    // attempted either. The escaped \r\n\t sequences are only whitespace inside
                    // the SQL.
                    var cmddd = new MySqlCommand("ALTER TABLE `mgo_kxo`\r\n\t\t\t\t\t\t\t\t\t\t\tADD COLUMN `KodRegion` CHAR(5) NULL DEFAULT NULL,\r\n\t\t\t\t\t\t\t\t\t\t\tADD INDEX `Index_KodRegion` (`KodRegion`);", cn, tranz);
                    cmddd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The exception text, stack trace included, is appended with a newline so several
                // failed updates can share one errors string.
                errors += "Ошибка обновления: " + ex.ToString() + System.Environment.NewLine;
            }
            return errors;
        }

    }
}
