/*
 * Resets and reshapes the three history tables. It empties mgo_add_history and mgo_update_history,
 * deletes mgo_delete_history rows whose EntityUid differs from that column's constant default,
 * then renames EntityUid to EntityKeys CHAR(100) in each table and adds EntityKeyColumns after it.
 * No existence check is made, so it runs on every call.
 */
using System;
using ValmeVan.Domain.Data.EF.Context;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class mgo_all_history_20150121 : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
                }
                // Data is cleared before the column changes. In each table the default on
                // EntityUid is dropped first, then the column is renamed and widened, and
                // EntityKeyColumns is added after it. The rows kept in mgo_delete_history are
                // those that carry the default assigned in mgo_delete_history_20150115.
                MySqlCommand command = new MySqlCommand(@"TRUNCATE TABLE mgo_add_history;
                    TRUNCATE TABLE mgo_update_history;
                    DELETE FROM mgo_delete_history WHERE entityuid <> '00000000-0000-0000-0000-000000000000';


                ALTER TABLE `mgo_add_history`
	                ALTER `EntityUid` DROP DEFAULT;
                ALTER TABLE `mgo_add_history`
	                CHANGE COLUMN `EntityUid` `EntityKeys` CHAR(100) NOT NULL AFTER `EntityTypeName`,
	                ADD COLUMN `EntityKeyColumns` CHAR(100) NOT NULL AFTER `EntityKeys`;

                ALTER TABLE `mgo_update_history`
	                ALTER `EntityUid` DROP DEFAULT;
                ALTER TABLE `mgo_update_history`
	                CHANGE COLUMN `EntityUid` `EntityKeys` CHAR(100) NOT NULL AFTER `EntityTypeName`,
	                ADD COLUMN `EntityKeyColumns` CHAR(100) NOT NULL AFTER `EntityKeys`;

                ALTER TABLE `mgo_delete_history`
	                ALTER `EntityUid` DROP DEFAULT;
                ALTER TABLE `mgo_delete_history`
	                CHANGE COLUMN `EntityUid` `EntityKeys` CHAR(100) NOT NULL AFTER `EntityTypeName`,
	                ADD COLUMN `EntityKeyColumns` CHAR(100) NOT NULL AFTER `EntityKeys`;

", cn, tranz);
                // All statements go in one ExecuteNonQuery. If one fails, the statements before it
                // stay applied (MySQL commits DDL and TRUNCATE implicitly), the rest do not run,
                // and the exception lands in errors.
                command.ExecuteNonQuery();

            }
            catch (Exception exc)
            {
                errors += "Ошибка обновления: " + exc + Environment.NewLine;
            }
            return errors;
        }
    }
}
