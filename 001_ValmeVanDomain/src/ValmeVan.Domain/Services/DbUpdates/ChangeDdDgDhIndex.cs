/*
 * Redefines the `mgo_dd_key`, `mgo_dg_key` and `mgo_dh_key` indexes as two-column BTREE indexes,
 * each pairing `uidoc` with a second column. No existence check runs, so every call rebuilds all
 * three.
 */
using System;
using MySql.Data.MySqlClient;

using System.Reflection;
using System.Xml.Serialization;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class ChangeDdDgDhIndex : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                }

                // Dropping and re-adding in one ALTER keeps the index name while replacing its
                // columns. The statement fails if the named index does not exist.
                var cmddd = new MySqlCommand(@"ALTER TABLE `mgo_dd`
	                DROP INDEX `mgo_dd_key`,
	                ADD INDEX `mgo_dd_key` (`uidoc`, `list_uidoc`) USING BTREE;", cn, tranz);
                cmddd.ExecuteNonQuery();

                cmddd = new MySqlCommand(@"ALTER TABLE `mgo_dg`
	                DROP INDEX `mgo_dg_key`,
	                ADD INDEX `mgo_dg_key` (`uidoc`, `UidKxoor`) USING BTREE;", cn, tranz);
                cmddd.ExecuteNonQuery();

                cmddd = new MySqlCommand(@"ALTER TABLE `mgo_dh`
	                DROP INDEX `mgo_dh_key`,
	                ADD INDEX `mgo_dh_key` (`uidoc`, `UidOhrobj`) USING BTREE;", cn, tranz);
                cmddd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                // The three ALTERs share one try block, so a failure leaves the remaining tables
                // untouched and only that error is reported.
                errors += "Ошибка обновления: " + ex.ToString() + System.Environment.NewLine;
            }
            return errors;
        }

    }
}
