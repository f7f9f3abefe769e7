/*
 * Adds the `Index_ProgType` index on `ProgType` to `mgo_ul` only when no index of that name
 * exists, so a repeated run does nothing. Both the check and the ALTER use the caller's connection
 * and transaction. The updating handler, when attached, gets the class name before the change. Any
 * exception is appended as text to errors, which is returned to the caller.
 */
using System;
using MySql.Data.MySqlClient;

using System.Reflection;
using System.Xml.Serialization;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddIndexProgTypeToUl : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try {
                // The database name is placed in the SQL as a quoted identifier, so each backtick
                // in it is doubled to keep the quoting intact.
                string sCreateLogInTable = @"
                     SHOW INDEX FROM mgo_ul FROM `" + database.Replace("`", "``") + @"` WHERE 
                     key_name='Index_ProgType'";

                MySqlCommand cerr = new MySqlCommand(sCreateLogInTable, cn, tranz);
                int nCount = 0;
                var readerdub = cerr.ExecuteReader();
                // SHOW INDEX returns a row per indexed column, so any row at all means the index
                // is already there.
                while (readerdub.Read())
                {
                    nCount++;
                }
                readerdub.Close();
                if (nCount == 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    MySqlCommand cmddd = new MySqlCommand(@"ALTER TABLE `mgo_ul` ADD INDEX `Index_ProgType`(`ProgType`);", cn, tranz);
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
