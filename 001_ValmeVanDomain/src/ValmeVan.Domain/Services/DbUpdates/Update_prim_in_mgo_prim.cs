/*
 * Changes the column `mgo_prim`.`prim` to LONGTEXT, nullable and declared with an empty-string
 * default, when it currently has a maximum character length of 255. It works on the caller's
 * connection and transaction.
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
    class Update_prim_in_mgo_prim : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //Проверка, есть ли колонка «prim» с длиной 255
                string sql = @"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_prim' 
                        and column_name =  'prim' 
                        and character_maximum_length=255";


                var command = new MySqlCommand(sql, cn, tranz);
                command.Parameters.AddWithValue("@database", database);
                var count = int.Parse(command.ExecuteScalar().ToString());
                // A count above zero means the column is still 255 long and needs changing. After
                // the change, LONGTEXT reports a far larger maximum length, so reruns find 0 and
                // skip. A `prim` column of any other length, or no such column, is also left
                // alone.
                if (count > 0)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // CHANGE COLUMN names the column twice because it can rename and retype at
                    // once; here the name stays the same and only the type changes.
                    new MySqlCommand(@"ALTER TABLE `mgo_prim` CHANGE COLUMN `prim` `prim` LONGTEXT NULL DEFAULT ''  ;", cn, tranz).ExecuteNonQuery();
                }


            }
            catch (Exception e)
            {
                // The exception text is appended to the incoming errors instead of being rethrown.
                errors = errors + "Ошибка обновления: " + e.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }






}
