/*
 * Adds three nullable DATETIME columns to mgo_kli: MedDate2, MedDate3 and MedDate2Chou. The step
 * runs only when MedDate2 is missing from the given schema. Only MedDate2 is probed, so the other
 * two are assumed to exist whenever it does.
 */
using System;
using System.Linq;
using System.Data.Entity;
using System.Data.Common;
using Ninject;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddMedDateToKli : IDbUpdate
    {
        public string Execute( string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                MySqlCommand countCommand = new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_kli' 
                        and column_name =  'MedDate2'", cn, tranz);
                countCommand.Parameters.AddWithValue("@database", database);
                object obj = countCommand.ExecuteScalar();
                // ExecuteScalar returns the count as an object, and it is parsed from its text
                // form; 0 means the columns still have to be added.
                if (int.Parse(obj.ToString()) == 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // All three columns are added in one statement, so they appear together.
                    new MySqlCommand(@"ALTER TABLE `mgo_kli`
                                    ADD COLUMN `MedDate2` DATETIME NULL DEFAULT NULL,
                                    ADD COLUMN `MedDate3` DATETIME NULL DEFAULT NULL,
                                    ADD COLUMN `MedDate2Chou` DATETIME NULL DEFAULT NULL;
                                    ", cn, tranz).ExecuteNonQuery();
                };
            }
            catch (Exception ex)
            {
                // Any failure is appended to the returned text rather than thrown.
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
