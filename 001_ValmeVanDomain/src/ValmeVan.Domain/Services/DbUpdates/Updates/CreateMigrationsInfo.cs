/*
 * Creates the MigrationsInfo table when the given schema lacks it, using the same column-count
 * check as the other updates. Unlike them it takes no transaction and is not declared as
 * IDbUpdate, so its commands run directly on the connection and it is called with a four-argument
 * signature.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data.Entity;
using System.Reflection;
using ValmeVan.Domain.Entities;
using MySql.Data;
using ValmeVan.Resources;

namespace ValmeVan.Domain.Services.DbUpdates.Updates
{
    public class CreateMigrationsInfo
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating)
        {
            try
            {
                var checkCommand = new MySqlCommand(@"select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'MigrationsInfo'", cn);
                checkCommand.Parameters.AddWithValue("@database", database);
                if (int.Parse(checkCommand.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    // Order is AUTO_INCREMENT, giving each recorded update a rising sequence
                    // number; the UNIQUE INDEX on it supplies the key MySQL requires for an
                    // auto-increment column, while Id stays the primary key.
                    var command = new MySqlCommand(@"CREATE  TABLE `MigrationsInfo` (
                            `Id` CHAR(36) NOT NULL
                            ,`UpdateDateTime` DATETIME NOT NULL
                            ,`UpdateName` VARCHAR(150) NOT NULL
                            ,`Order` INT NOT NULL AUTO_INCREMENT
                            , UNIQUE INDEX `Order` (`Order`)
                            , PRIMARY KEY (`Id`) ) ENGINE = InnoDB;", cn);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
