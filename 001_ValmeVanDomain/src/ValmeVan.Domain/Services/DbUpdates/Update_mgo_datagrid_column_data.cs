/*
 * Creates the InnoDB table `mgo_datagrid_column_data` when the schema has no columns under that
 * table name. Each row holds a user uid, a table name and a selector name, plus an optional
 * header, an enabled flag and an optional order, keyed by an auto-increment `Id`. The existence
 * check and the CREATE run on the caller's connection and transaction.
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
    class Update_mgo_datagrid_column_data : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //Проверка, есть ли таблица 'mgo_datagrid_column_data'
                string sql = @"
                        select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_datagrid_column_data'";


                var command = new MySqlCommand(sql, cn, tranz);
                command.Parameters.AddWithValue("@database", database);
                // The query counts every column of the table rather than a named one, so any
                // existing table gives a count above zero and only an absent table gives 0.
                var count = int.Parse(command.ExecuteScalar().ToString());
                if (count < 1)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // `Order` is backquoted because ORDER is a reserved word in MySQL.
                    new MySqlCommand(@"CREATE  TABLE `mgo_datagrid_column_data` (
                          `Id` INT NOT NULL AUTO_INCREMENT,

                          `UserUid` CHAR(36) NOT NULL ,

                          `TableName` VARCHAR(345) NOT NULL ,

                          `SelectorName` VARCHAR(145) NOT NULL ,

                          `Header` VARCHAR(145) NULL ,

                          `IsEnabled` BIT(1) NOT NULL ,

                          `Order` INT NULL ,

                          PRIMARY KEY (`Id`) ) ENGINE = InnoDB;", cn, tranz).ExecuteNonQuery();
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
