/*
 * Redefines six counter columns of mgo_ohrobj as INT NOT NULL DEFAULT '0' and fixes their order,
 * from kolpost24 after stop_cd through to guard_sunday. It does this on every call, without
 * checking their current type.
 */
using System;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class ChangeOhrObjTypeField : IDbUpdate
    {
        public string Execute(
            string errors,
            MySqlConnection cn,
            string database,
            EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                    if (updating != null) updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // Each AFTER clause points at the column changed just before it, so the six
                    // columns end up in a chain after stop_cd. stop_cd must exist for the first
                    // clause to apply.
                    new MySqlCommand(@"ALTER TABLE `mgo_ohrobj`
	CHANGE COLUMN `kolpost24` `kolpost24` INT NOT NULL DEFAULT '0' AFTER `stop_cd`,
	CHANGE COLUMN `kolpostd` `kolpostd` INT NOT NULL DEFAULT '0' AFTER `kolpost24`,
	CHANGE COLUMN `kolpostn` `kolpostn` INT NOT NULL DEFAULT '0' AFTER `kolpostd`,
	CHANGE COLUMN `guard_day` `guard_day` INT NOT NULL DEFAULT '0' AFTER `kolpostn`,
	CHANGE COLUMN `guard_night` `guard_night` INT NOT NULL DEFAULT '0' AFTER `guard_day`,
	CHANGE COLUMN `guard_sunday` `guard_sunday` INT NOT NULL DEFAULT '0' AFTER `guard_night`;
                    "
                      , cn, tranz).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }

            return errors;
        }
    }
}
