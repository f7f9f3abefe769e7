/*
 * Changes mgo_settings.PropertyName to VARCHAR(300) NOT NULL every time it is called. It raises
 * the updating event first and returns any failure as text appended to errors.
 */
using System;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_Settings_Length : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null) updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                // The statement is unconditional, so running it again re-applies the same
                // definition.
                new MySqlCommand(@"ALTER TABLE `mgo_settings`
                            CHANGE COLUMN `PropertyName` `PropertyName` VARCHAR(300) NOT NULL
                            ", cn, tranz).ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }

            return errors;
        }
    }
}
