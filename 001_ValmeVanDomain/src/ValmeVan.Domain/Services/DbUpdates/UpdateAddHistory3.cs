/*
 * Creates indexes that start with UidUl, over (UidUl, EntityTypeName, EntityKeys), on
 * mgo_add_history and mgo_update_history, without first checking whether they exist.
 */
using System;

using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    internal class UpdateAddHistory3 : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(MethodInfo.GetCurrentMethod().DeclaringType.Name));
                }

                string sql = @"create index mgo_add_history_type_id_index_ul
                on mgo_add_history (UidUl, EntityTypeName, EntityKeys);
                    
                create index mgo_update_history_type_key_index_ul
                    on mgo_update_history (UidUl, EntityTypeName, EntityKeys);
                ";

                // If either index already exists the command throws. The exception text is then
                // appended to the returned errors instead of reaching the caller.
                new MySqlCommand(sql, cn, tranz).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors = errors + "Ошибка обновления: " + ex + Environment.NewLine;
            }
            return errors;
        }
    }
}
