/*
 * Adds a ComissionCode CHAR(10) column to mgo_uvd, nullable with a NULL default, when
 * information_schema shows it missing from the given schema. The updating event is raised before
 * the ALTER, and exceptions become text in the returned errors.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddToUvdComissionCode : IDbUpdate
    {
        public string Execute(
            string errors,
            MySqlConnection cn,
            string database,
            EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                var checkCommand = new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_uvd' 
                        and column_name =  'ComissionCode'", cn, tranz);
                checkCommand.Parameters.AddWithValue("@database", database);
                var checkColumn = int.Parse(checkCommand.ExecuteScalar().ToString()) > 0;

                if (!checkColumn)
                {
                    if (updating != null) updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // Existing rows get NULL, and nothing in this method fills the new column
                    // afterwards.
                    new MySqlCommand(@"ALTER TABLE `mgo_uvd`
											ADD COLUMN `ComissionCode` CHAR(10) NULL DEFAULT NULL;"
                        , cn, tranz).ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                // The caught exception's full ToString text, including its type and stack trace,
                // is appended after the prefix.
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }

            return errors;
        }
    }
}
