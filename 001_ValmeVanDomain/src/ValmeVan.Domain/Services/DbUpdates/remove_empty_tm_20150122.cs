/*
 * Makes the tm column of 21 mgo_ tables a non-nullable timestamp kept by MySQL. For each table it
 * first overwrites NULL tm values with a fixed minimum date, then redefines tm as TIMESTAMP NOT
 * NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP, so new rows get the insert time and
 * any later change to a row refreshes it. All 42 statements go to the server as one command,
 * inside the caller's transaction when one is given, and a failure is folded into the returned
 * errors text.
 */
using System;
using System.Reflection;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class remove_empty_tm_20150122 : IDbUpdate
    {
        public string Execute(string errors, MySql.Data.MySqlClient.MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // Progress is reported unconditionally; no check looks at whether the columns were
                // already converted, and repeating the statements gives the same result because no
                // NULL tm values remain to update.
                if (updating != null)
                {
                    // кидаем процент обновления
                    updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                }

                // The date is formatted as yyyy-MM-dd HH:mm:ss, the literal form MySQL reads for
                // TIMESTAMP, and placed in single quotes as {0} in every UPDATE. Each UPDATE has
                // to run before the ALTER on the same table, so no NULL rows are left when the
                // column becomes NOT NULL. The UPDATEs write TM and the ALTERs name tm; both refer
                // to one column, because MySQL column names are case-insensitive.
                var minDateStr = GlobalDictionary.MinMySqlDate.ToString("yyyy-MM-dd HH:mm:ss");
                // обновление таблицы
                new MySqlCommand(string.Format(@"
                    UPDATE mgo_ul SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_ul` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_uvd SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_uvd` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_workers SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_workers` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_address SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_address` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_doc SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_doc` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_kli SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_kli` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_kxo SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_kxo` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_uch SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_uch` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_services SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_services` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_ohrobj SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_ohrobj` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_kxo_or SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_kxo_or` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_dd SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_dd` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_dg SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_dg` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_dh SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_dh` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_dk SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_dk` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_po SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_po` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_docrekv SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_docrekv` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_ohrobj_or SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_ohrobj_or` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_plata_doc SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_plata_doc` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_prim SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_prim` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    UPDATE mgo_np SET TM = '{0}' WHERE TM IS NULL;
                    ALTER TABLE `mgo_np` CHANGE COLUMN `tm` `tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP;
                    ", minDateStr), cn, tranz)
                        .ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // A failing statement surfaces as one exception for the whole batch; its text is
                // appended and the method returns normally, so the caller learns of it only
                // through the returned string.
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }

            // Returns the incoming errors text, extended only if the batch threw.
            return errors;
        }
    }
}
