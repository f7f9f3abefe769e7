using System;

using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    internal class AddInfoToUpdateHistory : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //check if need
                if (int.Parse(new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_update_history' 
                        and column_name =  'Info'", cn, tranz) { Parameters = { new MySqlParameter("@database", database) } }.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodInfo.GetCurrentMethod().DeclaringType.Name));
                    }

                    new MySqlCommand(@"ALTER TABLE `mgo_update_history`
                        ADD COLUMN `UidUvd` CHAR(36) NULL DEFAULT NULL,
                        ADD COLUMN `Login` VARCHAR(145) NULL DEFAULT NULL,
                        ADD COLUMN `Fio` VARCHAR(145) NULL DEFAULT NULL,
                        ADD COLUMN `Date` DATETIME NULL DEFAULT NULL,
                        ADD COLUMN `Info` VARCHAR(255) NULL DEFAULT NULL;", cn, tranz).ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                errors = errors + "Ошибка обновления: " + ex + Environment.NewLine;
            }
            return errors;
        }
    }
}
