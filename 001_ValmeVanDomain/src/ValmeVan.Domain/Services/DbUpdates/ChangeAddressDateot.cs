/*
 * Always redefines mgo_address.dateot as a non-null DATE placed after tip, after first dropping
 * its default. It returns the incoming error text with any exception appended.
 */
using System;

using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    internal class ChangeAddressDateot : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(MethodInfo.GetCurrentMethod().DeclaringType.Name));
                }

                // Both ALTER statements are sent as one command text. The default is removed
                // first, then CHANGE COLUMN keeps the name but resets type, nullability and column
                // position.
                new MySqlCommand(@"ALTER TABLE `mgo_address`
                                        ALTER `dateot` DROP DEFAULT;
                                    ALTER TABLE `mgo_address`
	                                    CHANGE COLUMN `dateot` `dateot` DATE NOT NULL AFTER `tip`;
                    "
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
