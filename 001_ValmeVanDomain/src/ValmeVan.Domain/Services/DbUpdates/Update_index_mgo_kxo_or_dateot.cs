/*
 * Adds Index_dateot and Index_datedo on the dateot and datedo columns of mgo_kxo_or when SHOW
 * INDEX reports no Index_dateot in the given schema. A second run finds the index and skips the
 * ALTER. The work uses the caller's connection and transaction, announces itself to the listener
 * by class name before altering, and returns the incoming errors with any exception text appended.
 */
using System;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_index_mgo_kxo_or_dateot : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                var selectCommand = new MySqlCommand(@"
                     SHOW INDEX FROM mgo_kxo_or FROM `" + database.Replace("`", "``") + @"` WHERE 
                     key_name='Index_dateot'", cn, tranz);
                var readerIndex = selectCommand.ExecuteReader();
                int cnt = 0;
                while (readerIndex.Read())
                {
                    cnt++;
                }
                // The open reader would block the ALTER on this connection, so it is closed as
                // soon as the rows are counted.
                readerIndex.Close();

                if (cnt <= 0)
                {
                    if (updating != null) updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
                    // One statement creates both indexes, so either both are added or the
                    // statement fails.
                    var addComand = new MySqlCommand(@"ALTER TABLE `mgo_kxo_or` ADD INDEX `Index_dateot`(`dateot`),
                                        ADD INDEX `Index_datedo`(`datedo`);", cn, tranz);
                    addComand.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                errors += "Ошибка обновления: " + e.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
