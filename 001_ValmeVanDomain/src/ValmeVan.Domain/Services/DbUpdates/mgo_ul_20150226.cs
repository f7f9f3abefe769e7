/*
 * Adds a non-nullable BIT(1) column IsSynced to mgo_ul, reporting progress first and folding any
 * exception into the returned errors text.
 */
using System;
using System.Reflection;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class mgo_ul_20150226 : IDbUpdate
    {
        public string Execute(string errors, MySql.Data.MySqlClient.MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    // кидаем процент обновления
                    updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                }

                // обновление таблицы
                new MySqlCommand(@"ALTER TABLE `mgo_ul`
	                ADD COLUMN `IsSynced` BIT(1) NOT NULL;", cn, tranz)
                    .ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // No existence check precedes the ALTER, so where IsSynced already exists MySQL
                // rejects the duplicate column and that error is what gets appended here.
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
