/*
 * Creates the index Index_ProgType on mgo_address.ProgType when the table does not have it yet.
 * Presence is found by counting the rows that SHOW INDEX returns for that key name.
 */
using System;
using System.Data.Entity;
using System.Data.Common;
using Ninject;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddIndexProgTypeToAddress : IDbUpdate
    {
        public string Execute( string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // The database name is placed between backticks with any inner backtick doubled,
                // so it stays one identifier; a null name becomes an empty string.
                MySqlCommand com = new MySqlCommand(@"
                     SHOW INDEX FROM mgo_address FROM `" + (database ?? "").Replace("`", "``") + @"` WHERE 
                     key_name='Index_ProgType'", cn, tranz);

                int en = 0;
                // SHOW INDEX returns one row per indexed column, so any row at all means the index
                // exists.
                MySqlDataReader reader = com.ExecuteReader();
                while (reader.Read())
                {
                    en ++;
                };
                // The reader is closed before the next command runs, because a MySQL connection
                // cannot run another command while a reader is open on it.
                reader.Close();
                if (en <= 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"ALTER TABLE `mgo_address` ADD INDEX `Index_ProgType`(`ProgType`);", cn, tranz).ExecuteNonQuery();
                };
            }
            catch (Exception ex)
            {
                // A failure from the lookup or the ALTER goes into the returned errors text.
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
