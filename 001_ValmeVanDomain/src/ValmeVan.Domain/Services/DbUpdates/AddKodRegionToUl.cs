/*
 * Adds the KodRegion column to mgo_ul once per database. It checks information_schema, raises the
 * updating event with the class name, and runs a single ALTER on the caller's connection and
 * transaction. Exceptions are not rethrown but appended to the returned errors text.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddKodRegionToUl : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //Поля 2015-12-01
                {
                    var countCommand = new MySqlCommand(
                            @"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_ul' 
                        and column_name =  'KodRegion'", cn, tranz);
                    countCommand.Parameters.AddWithValue("@database", database);
                    var result =
                        int.Parse(countCommand
                            .ExecuteScalar().ToString());
                    if (result == 0)
                    // проверяет, есть ли колонка. Если нет, добавляет её
                    {
                        if (updating != null)
                        {
                            updating(null, new DbUpdatesService.UpdateInformation(this.GetType().Name));
                        }
                        // Only KodRegion is checked, so both changes sit in one ALTER. CHANGE
                        // COLUMN with an unchanged name just redefines OkrugRegionKxo as a
                        // nullable VARCHAR(255).
                        new MySqlCommand(@"ALTER TABLE `mgo_ul`
                                        CHANGE COLUMN `OkrugRegionKxo` `OkrugRegionKxo` VARCHAR(255) NULL DEFAULT NULL,
                                        ADD COLUMN `KodRegion` CHAR(5) NULL DEFAULT NULL;", cn, tranz).ExecuteNonQuery();
                    }
                }
                //Конец обновления
            }
            catch (Exception ex)
            {
                // The caller gets back the text it passed in plus this message, so errors
                // accumulate across calls.
                errors = errors + "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
