/*
 * Renames `mgo_ul.UidUvdKxo` to `OkrugRegionKxo` and makes it a nullable VARCHAR(100) in a single
 * CHANGE COLUMN.
 */
using System;
using MySql.Data.MySqlClient;

using System.Reflection;
using System.Xml.Serialization;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class ChangeUidUvdKxoInUl : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                }

                // No check comes first, so once the rename has run, a repeat finds no `UidUvdKxo`
                // column. MySQL then raises an error, which ends up in the returned errors string
                // instead of propagating.
                var cmddd = new MySqlCommand(@"ALTER TABLE `mgo_ul`
            	CHANGE COLUMN `UidUvdKxo` `OkrugRegionKxo` VARCHAR(100) NULL DEFAULT NULL;
                    ", cn, tranz);
                cmddd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + System.Environment.NewLine;
            }
            return errors;
        }

    }
}
