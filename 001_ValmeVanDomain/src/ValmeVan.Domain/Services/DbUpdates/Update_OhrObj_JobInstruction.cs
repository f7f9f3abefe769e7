/*
 * Adds a required BIT(1) column JobInstruction to mgo_ohrobj when information_schema shows it
 * missing in the given schema. Updating is raised with the class name first, and any exception is
 * appended to errors, which Execute returns for the next update.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Data.EF.Context;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_OhrObj_JobInstruction : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {

                var query = new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_ohrobj' 
                        and column_name =  'JobInstruction'", cn, tranz);
                query.Parameters.AddWithValue("@database", database);
                // A count of 0 means the column is absent and the ALTER runs; 1 means it is
                // already there.
                bool need_update = !(int.Parse(query.ExecuteScalar().ToString()) > 0);

                if (need_update)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // NOT NULL with DEFAULT 0 gives every existing row the bit value 0.
                    MySqlCommand command = new MySqlCommand(@"ALTER TABLE `mgo_ohrobj` ADD COLUMN `JobInstruction` BIT(1) NOT NULL DEFAULT 0;", cn, tranz);
                    command.ExecuteNonQuery();
                }


            }
            catch (Exception exc)
            {
                errors += "Ошибка обновления: " + exc + Environment.NewLine;
            }
            return errors;
        }
    }
}
