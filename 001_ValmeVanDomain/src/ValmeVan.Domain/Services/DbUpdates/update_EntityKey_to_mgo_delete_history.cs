/*
 * Upgrades the mgo_delete_history table to a GUID key, but only when its schema has no EntityKey
 * column. It adds EntityKey, KeyOvd and UId, drops EntityTypeName, gives every row its own UUID()
 * in UId, and then replaces the Id primary key with UId. Because of the EntityKey check, a schema
 * that already has that column is left alone. Errors are added to the returned text instead of
 * being thrown.
 */
using System;
using System.Data;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_EntityKey_to_mgo_delete_history : IDbUpdate
    {


        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {


                var cm = new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_delete_history' 
                        and column_name =  'EntityKey'", cn, tranz);
                cm.Parameters.AddWithValue("@database", database);

                // count(*) comes back as an object, so ToString and Int32.Parse turn it into a
                // number: 0 means the column is missing and the upgrade runs, and 1 means it is
                // skipped.
                if (Int32.Parse(cm.ExecuteScalar().ToString()) <= 0)
                {
                    // Subscribers get the class name before any schema change is made; with no
                    // subscriber, nothing is reported.
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(String.Format(@"ALTER TABLE `mgo_delete_history` 
                                            ADD COLUMN `EntityKey` VARCHAR(3000)
                                          , ADD COLUMN `KeyOvd` CHAR(11)                                          
                                          , ADD COLUMN `UId` CHAR(36) NOT NULL
                                          , DROP COLUMN `EntityTypeName`"), cn).ExecuteNonQuery();

                    // UUID() is evaluated once per row, so each row gets a distinct UId before
                    // that column becomes the primary key.
                    new MySqlCommand(String.Format(@"UPDATE `mgo_delete_history` SET `UId` = UUID()"), cn).ExecuteNonQuery();

                    // The old key is dropped in the same statement so that Id can be removed. ADD
                    // PRIMARY KEY on UId succeeds only if the previous UPDATE left no two rows
                    // with the same UId.
                    new MySqlCommand(String.Format(@"ALTER TABLE `mgo_delete_history`
	                                DROP PRIMARY KEY
                                    , DROP COLUMN `Id`
	                                , ADD PRIMARY KEY (`UId`);"), cn).ExecuteNonQuery();
                }
            }



            catch (Exception e)
            {
                // The fixed prefix and the full exception text are appended after whatever errors
                // already held, one line per failure. On success the input text is returned
                // unchanged.
                errors = errors + "Ошибка обновления: " + e.ToString() + Environment.NewLine;
            }
            return errors;


        }

    }
}
