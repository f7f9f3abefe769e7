/*
 * Adds four BIT(1) flags to mgo_ohrobj in one ALTER: PrShlem, PrJilet, PrNaruch and PrPalka, each
 * NOT NULL with default b'0'. Only PrShlem is looked up in information_schema for the given
 * schema, so if it is present, all four additions are skipped.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddToOhrObjPrSpecSr : IDbUpdate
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
                        table_name = 'mgo_ohrobj' 
                        and column_name =  'PrShlem'", cn, tranz);
                checkCommand.Parameters.AddWithValue("@database", database);
                var checkColumn = int.Parse(checkCommand.ExecuteScalar().ToString()) > 0;

                if (!checkColumn)
                {
                    if (updating != null) updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // b'0' is MySQL bit-value notation for a single zero bit, so every existing
                    // row gets all four flags cleared. If any of the four columns already exists,
                    // the whole statement fails and the error goes to errors.
                    new MySqlCommand(@"ALTER TABLE `mgo_ohrobj`
											ADD COLUMN `PrShlem` BIT(1) NOT NULL DEFAULT b'0',
											ADD COLUMN `PrJilet` BIT(1) NOT NULL DEFAULT b'0',
											ADD COLUMN `PrNaruch` BIT(1) NOT NULL DEFAULT b'0',
											ADD COLUMN `PrPalka` BIT(1) NOT NULL DEFAULT b'0';"
                        , cn, tranz).ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }

            return errors;
        }
    }
}
