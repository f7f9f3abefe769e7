/*
 * Creates the mgo_docscans table for stored scan files when it is absent from the schema named by
 * database. Existence is judged by counting the table's rows in information_schema.columns, and
 * the handler is told about the update only when the table has to be created. Any exception is
 * returned as text appended to errors instead of being thrown.
 */
using MySql.Data.MySqlClient;
using System;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates.Updates
{
    /// <summary>
    /// Таблица для хранения сканированных документов
    /// </summary>
    public class CreateMgoScans : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // A table with at least one column gives a count above zero, so zero means the
                // table does not exist in that schema; @database is bound as a parameter.
                var tableExistsCmd = new MySqlCommand(@"select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_docscans'", cn, tranz);
                tableExistsCmd.Parameters.AddWithValue("@database", database);
                if (int.Parse(tableExistsCmd.ExecuteScalar().ToString()) <= 0)
                {
                    // Информируем об обновлении
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // Each scan is keyed by the 36-character UidScan. The unique index rejects a
                    // second row with the same ParentUid, DocType and FileName, but under MySQL
                    // unique-index rules rows whose FileName is NULL do not collide.
                    new MySqlCommand(@"CREATE  TABLE `mgo_docscans` (
                            `UidScan` CHAR(36) NOT NULL,
							`ParentUid` CHAR(36) NOT NULL,
							`ParentType` TINYINT(4) NOT NULL DEFAULT '0',
                            `ProgType` SMALLINT(6) NOT NULL,
                            `DateAdd` DATETIME NOT NULL,
							`LoginAdd` CHAR(20) NOT NULL,
                            `DateEdit` DATETIME NULL DEFAULT NULL,
							`LoginEdit` CHAR(20) NULL DEFAULT NULL,
                            `PrStatus` SMALLINT(6) NULL DEFAULT NULL,
							`DateStatus` DATETIME NULL DEFAULT NULL,
							`LoginStatus` CHAR(20) NULL DEFAULT NULL,
                            `DocType` INT(11) NOT NULL DEFAULT '0',
                            `FileName` VARCHAR(256) NULL DEFAULT NULL,
                            `FileExtension` VARCHAR(6) NULL DEFAULT NULL,
                            `Content` LONGBLOB NULL,
							PRIMARY KEY (`UidScan`),
							UNIQUE INDEX `Index_ParentUid` (`ParentUid`, `DocType`, `FileName`) ) ENGINE = InnoDB;", cn, tranz).ExecuteNonQuery();
                }
                return errors;
            }
            catch (Exception exc)
            {
                return errors + "Ошибка обновления: " + exc + Environment.NewLine;
            }
        }
    }
}
