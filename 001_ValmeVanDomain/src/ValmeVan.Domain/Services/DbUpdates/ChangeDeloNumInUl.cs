/*
 * Changes `mgo_ul`.`delo_num` to CHAR(30) on every call without checking the current definition.
 * It reports progress first and appends any failure to the errors text it returns.
 */
using System;

using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    internal class ChangeDeloNumInUl : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(MethodInfo.GetCurrentMethod().DeclaringType.Name));
                }

                // MODIFY restates the whole column, so any NOT NULL or default not listed here is
                // dropped.
                new MySqlCommand(@"ALTER TABLE `mgo_ul` MODIFY `delo_num` CHAR(30);"
                    , cn, tranz).ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                errors = errors + "Ошибка обновления: " + ex + Environment.NewLine;
            }
            return errors;
        }
    }
}
