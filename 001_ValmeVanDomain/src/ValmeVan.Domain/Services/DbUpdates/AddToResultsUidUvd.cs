/*
 * Adds a nullable CHAR(36) `UidUvd` column to `mgo_results` when it is missing, then backfills it.
 * The value comes from `UidUvd` on the `mgo_uvd` row marked pr_cur='1', read before the ALTER.
 */
using System;

using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    internal class AddToResultsUidUvd : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //check if need
                if (int.Parse(new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_results' 
                        and column_name =  'UidUvd'", cn, tranz) { Parameters = { new MySqlParameter("@database", database) } }.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodInfo.GetCurrentMethod().DeclaringType.Name));
                    }

                    var uidValue =
                        new MySqlCommand(string.Format("select UidUvd from `mgo_uvd` where pr_cur='1'"), cn)
                            .ExecuteScalar();
                    // No row gives null and a NULL field gives DBNull, and both leave uid empty.
                    // Any other value must come back as a Guid, or the cast throws and the failure
                    // is recorded in errors.
                    var uid = uidValue == null || uidValue is DBNull ? (Guid?)null : (Guid)uidValue;
                    new MySqlCommand("ALTER TABLE `mgo_results` ADD COLUMN `UidUvd` CHAR(36) NULL DEFAULT NULL;", cn, tranz).ExecuteNonQuery();
                    // Example: if the current row holds some guid G, every row already in
                    // `mgo_results` gets G. With no current value the new column stays NULL.
                    if (uid.HasValue)
                        new MySqlCommand(string.Format("UPDATE `mgo_results` SET `UidUvd` = '{0}';", uid.Value), cn, tranz).ExecuteNonQuery();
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
