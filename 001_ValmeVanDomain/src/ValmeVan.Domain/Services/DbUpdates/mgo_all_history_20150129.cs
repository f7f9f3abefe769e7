/*
 * Empties mgo_add_history and mgo_update_history, then adds a nullable CHAR(36) column UidUl to
 * those two tables and to mgo_delete_history, all sent as one multi-statement command;
 * mgo_delete_history keeps its rows.
 */
using System;
using System.Reflection;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class mgo_all_history_20150129 : IDbUpdate
    {
        public string Execute(string errors, MySql.Data.MySqlClient.MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // No existence check guards this update: progress is always reported and the
                // statements always run, so on a second run the ALTERs fail after the truncates
                // have already emptied the two tables, and that failure lands in errors.
                if (updating != null)
                {
                    // кидаем процент обновления
                    updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                }

                // обновление таблицы (возможно она еще не создана, но на данном этапе
                // это неважно, обновления накатятся в процессе пересоздания бд)
                new MySqlCommand(@"TRUNCATE TABLE mgo_add_history;
                    TRUNCATE TABLE mgo_update_history;

                ALTER TABLE `mgo_add_history`
	            ADD COLUMN `UidUl` CHAR(36) NULL;

                ALTER TABLE `mgo_update_history`
	            ADD COLUMN `UidUl` CHAR(36) NULL;

                ALTER TABLE `mgo_delete_history`
	            ADD COLUMN `UidUl` CHAR(36) NULL;
", cn, tranz)
                    .ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }

            return errors;
        }
    }
}
