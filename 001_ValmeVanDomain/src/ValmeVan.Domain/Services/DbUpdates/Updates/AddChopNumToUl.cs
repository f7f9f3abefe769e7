/*
 * Adds the integer column ChopNum to mgo_ul, NOT NULL with default 0, so existing rows hold 0
 * until SetChopNumInUl writes the values it decodes.
 */
using System;
using System.Reflection;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services.DbUpdates;

namespace ValmeVan.Domain.Services.DbUpdates.Updates
{
    /// <summary>
    /// Перенос порядкового номера печати предприятия из ключа в отдельную колонку
    /// </summary>
    class AddChopNumToUl : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // Информируем об обновлении
                updating?.Invoke(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                // No information_schema check comes first, so this ALTER runs on every call; if
                // MySQL rejects it, for instance because the column already exists, the catch
                // below appends the exception text to errors.
                new MySqlCommand(@"ALTER TABLE `mgo_ul`
	                ADD COLUMN `ChopNum` INT NOT NULL DEFAULT '0';", cn, tranz).ExecuteNonQuery();
                return errors;
            }
            catch (Exception exc)
            {
                return errors + "Ошибка обновления: " + exc + Environment.NewLine;
            }
        }
    }
}
