/*
 * Adds five nullable columns to mgo_kxo in one ALTER statement: the CHAR(20) column inspectorKxo
 * and the integer columns OrCountAct, OrCountArc, PatronCountAct and PatronCountArc.
 */
using System;
using System.Reflection;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services.DbUpdates;

namespace ValmeVan.Domain.Services.DbUpdates.Updates
{
    class AddOrCountActToKxo : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // The handler is told the class name before any schema change. No existence check
                // is made, so the ALTER runs on every call, and a rejected statement shows up only
                // as text appended to errors.
                updating?.Invoke(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                new MySqlCommand(@"ALTER TABLE `mgo_kxo` 
ADD COLUMN `inspectorKxo` CHAR(20) NULL,
ADD COLUMN `OrCountAct` INT NULL,
ADD COLUMN `OrCountArc` INT NULL,
ADD COLUMN `PatronCountAct` INT NULL,
ADD COLUMN `PatronCountArc` INT NULL;", cn, tranz).ExecuteNonQuery();
                return errors;
            }
            catch (Exception exc)
            {
                return errors + "Ошибка обновления: " + exc + Environment.NewLine;
            }
        }
    }
}
