/*
 * Adds a `can_write_delete` bit column to `mgo_workers` when the schema lacks it, then marks every
 * existing worker with 1 in the same command.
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
    class Update_WorkersWD : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //Проверка, есть ли колонка «can_write_delete»
                string sql = @"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_workers' 
                        and column_name =  'can_write_delete';";


                var command = new MySqlCommand(sql, cn, tranz);
                command.Parameters.AddWithValue("@database", database);
                var count = int.Parse(command.ExecuteScalar().ToString());
                if (count < 1)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // The column default is 0, but the UPDATE right after the ALTER sets every row
                    // present at that moment to 1. Existing workers therefore keep the permission,
                    // while rows inserted later start without it unless they set it. Both
                    // statements share one command text and run in order, and a failure in either
                    // is caught below and appended to the error text.
                    new MySqlCommand(@"ALTER TABLE `mgo_workers` ADD COLUMN `can_write_delete` BIT(1) NOT NULL DEFAULT b'0';
                        UPDATE mgo_workers SET can_write_delete = 1;", cn, tranz).ExecuteNonQuery();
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
