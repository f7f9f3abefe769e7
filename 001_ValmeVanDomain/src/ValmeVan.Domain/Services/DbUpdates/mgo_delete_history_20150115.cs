/*
 * Renames mgo_delete_history.EntityType to EntityTypeName as nullable VARCHAR(45) and adds an
 * EntityUid column, with no existence check. If a second run fails on the already-renamed column,
 * the exception is appended to errors.
 */
using System;
using ValmeVan.Domain.Data.EF.Context;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class mgo_delete_history_20150115 : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
                }
                // Existing rows receive the constant default for EntityUid, which
                // mgo_all_history_20150121 later uses to decide which rows to keep.
                MySqlCommand command = new MySqlCommand(@"ALTER TABLE `mgo_delete_history`
	                CHANGE COLUMN `EntityType` `EntityTypeName` VARCHAR(45) NULL DEFAULT NULL,
                    ADD COLUMN `EntityUid` CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000'", cn, tranz);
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
