/*
 * Creates lookup indexes on (EntityTypeName, EntityKeys) for both mgo_add_history and
 * mgo_update_history, guarded by a count from INFORMATION_SCHEMA. Here the schema name is passed
 * as a parameter rather than spliced into the SQL. Failures are added to the returned error text.
 */
using System;

using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    internal class UpdateAddHistory2 : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    // The event fires before the existence check, so it is raised even when no
                    // index ends up being created.
                    updating(null, new DbUpdatesService.UpdateInformation(MethodInfo.GetCurrentMethod().DeclaringType.Name));
                }

                // Only the add-history index is looked up. A count above zero skips creating both
                // indexes, including the update-history one.
                if (int.Parse(new MySqlCommand(@"SELECT count(*)
                    FROM INFORMATION_SCHEMA.STATISTICS
                    WHERE TABLE_SCHEMA = @database and TABLE_NAME='mgo_add_history'
                      and INDEX_NAME='mgo_add_history_type_id_index';", cn, tranz) { Parameters = { new MySqlParameter("@database", database) } }
                    .ExecuteScalar().ToString()) <= 0)
                {
                    string sql = @"create index mgo_add_history_type_id_index
                    on mgo_add_history (EntityTypeName, EntityKeys);
                    
                    create index mgo_update_history_type_key_index
                        on mgo_update_history (EntityTypeName, EntityKeys);
                    ";

                    new MySqlCommand(sql, cn, tranz).ExecuteNonQuery();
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
