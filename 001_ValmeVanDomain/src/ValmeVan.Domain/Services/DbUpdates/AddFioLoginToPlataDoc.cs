/*
 * Adds FioAddEdit and FioStatus text columns to mgo_plata_doc when FioAddEdit is missing. It then
 * fills only FioAddEdit, from the inspector login. FioStatus is created but no statement here
 * writes it, so it stays NULL until other code sets it.
 */
using System;
using System.Linq;
using System.Data.Entity;
using System.Data.Common;
using Ninject;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddFioLoginToPlataDoc : IDbUpdate
    {
        public string Execute( string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                MySqlCommand countCommand = new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_plata_doc' 
                        and column_name =  'FioAddEdit'", cn, tranz);
                countCommand.Parameters.AddWithValue("@database", database);
                object obj = countCommand.ExecuteScalar();
                if (int.Parse(obj.ToString()) == 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // The UPDATE below depends on this ALTER having created FioAddEdit.
                    new MySqlCommand(@"ALTER TABLE `mgo_plata_doc`
											ADD COLUMN `FioAddEdit` VARCHAR(50) NULL DEFAULT NULL,
                                            ADD COLUMN `FioStatus` VARCHAR(50) NULL DEFAULT NULL;", cn, tranz).ExecuteNonQuery();

                    // Surname plus initials of the matching worker: f='Abc', i='Def', o='Ghi'
                    // gives "Abc D.G.". Rows with a NULL inspector keep NULL.
                    new MySqlCommand(@"
update mgo_plata_doc 
SET FioAddEdit=(select CONCAT(f, "" "", SUBSTR(i,1,1), ""."", SUBSTR(o,1,1), ""."") FROM mgo_workers WHERE login=inspector LIMIT 1) 
where inspector IS NOT NULL;
", cn, tranz).ExecuteNonQuery();
                    
                };
            }
            catch (Exception ex)
            {
                // The exception text is appended to the returned errors; the method does not
                // rethrow.
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
