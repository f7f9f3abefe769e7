/*
 * Adds a non-null `downloaded` bit column with default 0 to `mgo_kli` when the given schema lacks
 * it. The check and the change both run on the caller's connection and transaction. On success the
 * incoming error text comes back unchanged. On any exception, one line with the exception text is
 * appended, so callers can pass the string along through several updates.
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
    class Update_Kli_Downloaded : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //Проверка, есть ли колонка «downloaded»
                string sql = @"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_kli' 
                        and column_name =  'downloaded'";


                var command = new MySqlCommand(sql, cn, tranz);
                command.Parameters.AddWithValue("@database", database);
                // The count is 0 or 1 for one named column and is parsed through its string form;
                // a failure here also lands in the catch below.
                var count = int.Parse(command.ExecuteScalar().ToString());
                if (count < 1)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    new MySqlCommand(@"ALTER TABLE `mgo_kli` ADD COLUMN `downloaded` BIT(1) NOT NULL DEFAULT 0;", cn, tranz).ExecuteNonQuery();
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
