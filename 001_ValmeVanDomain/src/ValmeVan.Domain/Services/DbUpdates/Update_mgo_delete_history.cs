/*
 * Creates the InnoDB table `mgo_delete_history` with an auto-increment `Id` key when the schema
 * has no columns under that name, using the caller's connection and transaction. Only `Date` and
 * `KeyOrg` are NOT NULL, so inserts must supply both while the other fields may be omitted.
 */
using AutoUpdaterDotNET;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services.DatabaseService;
using ValmeVan.Domain.Utility;
using System;

using System.Linq;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_mgo_delete_history : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //Проверка, есть ли «.mgo_delete_history»
                string sql = @"
                        select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_delete_history'";


                var command = new MySqlCommand(sql, cn, tranz);
                command.Parameters.AddWithValue("@database", database);
                // Counting all columns of the table serves as a table-exists test: 0 means the
                // table is missing, and anything higher means it is already there and nothing is
                // done.
                var count = int.Parse(command.ExecuteScalar().ToString());
                if (count < 1)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // `KeyOrg` is created here and dropped by Update_mgo_delete_history2 when
                    // present, so a fresh schema ends without `KeyOrg` only if this update runs
                    // before that one.
                    new MySqlCommand(@"CREATE  TABLE `mgo_delete_history` (
                          `Id` INT NOT NULL AUTO_INCREMENT ,
                          `Login` VARCHAR(145) NULL ,
                          `Fio` VARCHAR(145) NULL ,
                          `Date` DATETIME NOT NULL ,
                          `EntityType` VARCHAR(45) NULL ,
                          `EntityTypeName` VARCHAR(45) NULL ,
                          `KeyOrg` VARCHAR(45) NOT NULL ,
                          `DeleteData` VARCHAR(245) NULL ,
                          PRIMARY KEY (`Id`) )
                          ENGINE = InnoDB;", cn, tranz).ExecuteNonQuery();
                }


            }
            catch (Exception e)
            {
                errors = errors + "Ошибка обновления: " + e.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }






}
