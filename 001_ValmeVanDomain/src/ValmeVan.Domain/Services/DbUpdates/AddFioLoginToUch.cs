/*
 * Adds the FioAddEdit and FioStatus columns to mgo_uch once per database and fills them with short
 * worker names. Execute checks information_schema for FioAddEdit. Only when that column is missing
 * does it raise the updating event, run the ALTER, and then run two UPDATEs that look up each
 * row's inspector and LoginStatus logins in mgo_workers. All commands share the caller's
 * connection and transaction, and any exception is appended to the errors text that is returned.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services.DbUpdates;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddFioLoginToUch : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //Поля 2015-12-29
                {
                    // Counts matching columns in the schema named by database; 0 means the column
                    // is absent, so the update does not run again once the column exists.
                    var countCommand = new MySqlCommand(
                            @"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_uch' 
                        and column_name =  'FioAddEdit'", cn, tranz);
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
                        new MySqlCommand(@"ALTER TABLE `mgo_uch`
											ADD COLUMN `FioAddEdit` VARCHAR(50) NULL DEFAULT NULL,
                                            ADD COLUMN `FioStatus` VARCHAR(50) NULL DEFAULT NULL;", cn, tranz).ExecuteNonQuery();
                        // Builds surname plus initials: f=Smith, i=John, o=Paul gives "Smith
                        // J.P.". LIMIT 1 picks one worker when logins repeat, and a login with no
                        // matching worker leaves NULL.
                        new MySqlCommand(@"
update mgo_uch 
SET FioAddEdit=(select CONCAT(f, "" "", SUBSTR(i,1,1), ""."", SUBSTR(o,1,1), ""."") FROM mgo_workers WHERE login=inspector LIMIT 1) 
where inspector IS NOT NULL;
", cn, tranz).ExecuteNonQuery();
                        new MySqlCommand(@"
update mgo_uch 
SET FioStatus=(select CONCAT(f, "" "", SUBSTR(i,1,1), ""."", SUBSTR(o,1,1), ""."") FROM mgo_workers WHERE login=LoginStatus LIMIT 1) 
where LoginStatus IS NOT NULL;
", cn, tranz).ExecuteNonQuery();
                    }
                }
                //Конец обновления
            }
            catch (Exception ex)
            {
                errors = errors + "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
