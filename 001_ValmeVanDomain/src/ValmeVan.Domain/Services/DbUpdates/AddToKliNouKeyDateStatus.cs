/*
 * Adds three columns to mgo_kli in one ALTER: NouKey CHAR(10), NouDateExam DATETIME and NouStatus
 * SMALLINT NOT NULL DEFAULT 0. Only NouKey is looked up in information_schema for the given
 * schema. The whole statement is skipped whenever NouKey exists, whatever the state of the other
 * two columns.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddToKliNouKeyDateStatus : IDbUpdate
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
                        table_name = 'mgo_kli' 
                        and column_name =  'NouKey'", cn, tranz);
                checkCommand.Parameters.AddWithValue("@database", database);
                var checkColumn = int.Parse(checkCommand.ExecuteScalar().ToString()) > 0;

                if (!checkColumn)
                {
                    if (updating != null) updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // All three columns go in a single statement. If any one of them already
                    // exists, MySQL rejects the whole ALTER and the error is appended to errors.
                    new MySqlCommand(@"ALTER TABLE `mgo_kli`
											ADD COLUMN `NouKey` CHAR(10),
											ADD COLUMN `NouDateExam` DATETIME,
											ADD COLUMN `NouStatus` SMALLINT NOT NULL DEFAULT 0;"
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
