/*
 * Creates the mgo_lic_or table when it is missing and seeds it from mgo_kxo_or, using the same
 * check, notify, execute and error-accumulating steps on the caller's connection and transaction.
 */
using MySql.Data.MySqlClient;
using System;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates.Updates
{
    /// <summary>
    /// Таблица для новых организаций на объекте (Заявления)
    /// </summary>
    public class CreateMgoLicOr : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // Counting the columns of mgo_lic_or serves as a table-existence test: any column
                // found means the table is already there.
                var tableExistsCmd = new MySqlCommand(@"select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_lic_or'", cn, tranz);
                tableExistsCmd.Parameters.AddWithValue("@database", database);
                if (int.Parse(tableExistsCmd.ExecuteScalar().ToString()) <= 0)
                {
                    // Информируем об обновлении
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // Rows copy UidKxoor, uidoc, code_gun, orname and kolp into Uid, UidDoc,
                    // CodeGun, OrName and OrCount, while IsDeleted and tm take their defaults.
                    // Rows with NULL uidoc are excluded because UidDoc is NOT NULL, and INSERT
                    // IGNORE skips any row whose Uid would repeat the primary key.
                    new MySqlCommand(@"CREATE  TABLE `mgo_lic_or` (
    `Uid` CHAR(36) NOT NULL,
	`UidDoc` CHAR(36) NOT NULL,
	`CodeGun` INT(11) NOT NULL,
	`OrName` VARCHAR(255) NOT NULL,
	`OrCount` INT(11) NOT NULL,
	`IsDeleted` BIT(1) NOT NULL DEFAULT b'0',
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`Uid`),
	INDEX `Index_UidDoc` (`UidDoc`)) ENGINE = InnoDB;

    INSERT IGNORE mgo_lic_or (Uid, UidDoc, CodeGun, OrName, OrCount)
    SELECT UidKxoor, uidoc, code_gun, orname, kolp
    FROM mgo_kxo_or
    WHERE uidoc IS NOT NULL;
", cn, tranz).ExecuteNonQuery();
                }
                return errors;
            }
            catch (Exception exc)
            {
                // The exception is concatenated, so its ToString text is appended.
                return errors + "Ошибка обновления: " + exc + Environment.NewLine;
            }
        }

    }
}
