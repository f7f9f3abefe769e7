/*
 * Moves mgo_clients and mgo_results from the pk_client and pk_ResultId keys to GUID keys. It also
 * adds the UidClient column that the other Update_mgo_uid classes check, so all of them are
 * skipped once that column exists. The order is fixed: drop the results foreign key, add GUID
 * columns and drop the old keys, fill the GUIDs with UUID(), add the new primary keys, set each
 * result's UidClient from its client, and then add the constraint on the GUIDs. Everything runs on
 * the given transaction, and an exception stops the sequence and is appended to the error text.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_mgo_uid_6_clients : IDbUpdate
    {


        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {


                // The check is on the very column this class adds, so a schema where this step has
                // completed skips it.
                var cm = new MySqlCommand(@"
                        select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_clients' 
                        and column_name =  'UidClient'", cn, tranz);
                cm.Parameters.AddWithValue("@database", database);

                if (Int32.Parse(cm.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    //Модификация Типов и Первичных ключей
                    new MySqlCommand(@"ALTER TABLE `" + database + @"`.`mgo_results` DROP FOREIGN KEY `clients_results`;", cn, tranz).ExecuteNonQuery();
                    // pk_ResultId becomes a nullable INTEGER so that it can leave the primary key.
                    // UidResult and UidClient are declared NOT NULL and receive real values in the
                    // updates below.
                    new MySqlCommand(@"ALTER TABLE `" + database + @"`.`mgo_results` MODIFY COLUMN `pk_ResultId` INTEGER DEFAULT NULL,
                                   ADD COLUMN `UidResult` CHAR(36) NOT NULL AFTER `pk_ResultId`,
                                   ADD COLUMN `UidClient` CHAR(36) NOT NULL AFTER `UidResult`,
                                   DROP PRIMARY KEY;", cn, tranz).ExecuteNonQuery();
                    // pk_client is relaxed the same way, and UidClient is added before the old key
                    // is dropped.
                    new MySqlCommand(@"ALTER TABLE `" + database + @"`.`mgo_clients` MODIFY COLUMN `pk_client` INTEGER DEFAULT NULL,
                                   ADD COLUMN `UidClient` CHAR(36) NOT NULL AFTER `pk_client`, DROP PRIMARY KEY;", cn, tranz).ExecuteNonQuery();

                    //Обновление GUID-полей

                    new MySqlCommand("update `" + database + "`.`mgo_clients` set UidClient=uuid();", cn, tranz).ExecuteNonQuery();
                    // UUID() per row gives each result a distinct UidResult, which the ADD PRIMARY
                    // KEY below requires.
                    new MySqlCommand("update `" + database + "`.`mgo_results` set UidResult=uuid();", cn, tranz).ExecuteNonQuery();
                    // These per-row UUIDs are overwritten by the matching client's UidClient after
                    // the primary keys are added.
                    new MySqlCommand("update `" + database + "`.`mgo_results` set UidClient=uuid();", cn, tranz).ExecuteNonQuery();

                    
                    // mgo_clients needs its UidClient primary key before the foreign key that
                    // references that column is recreated.
                    new MySqlCommand(@"ALTER TABLE `" + database + @"`.`mgo_clients` ADD PRIMARY KEY (`UidClient`);", cn, tranz).ExecuteNonQuery();
                    // After this, each results row takes the UidClient of the client whose
                    // pk_client equals its fk_ClientId; for example, fk_ClientId 7 takes client
                    // 7's GUID. The mgo_clients_results constraint is then added with NO ACTION on
                    // delete and update.
                    new MySqlCommand(@"ALTER TABLE `" + database + @"`.`mgo_results` ADD PRIMARY KEY (`UidResult`);", cn, tranz).ExecuteNonQuery();

                    //Обновление ссылочных ключей
                    new MySqlCommand("update `" + database + "`.`mgo_results` u set u.UidClient=(select o.UidClient from `" + database + "`.`mgo_clients` o where u.fk_ClientId=o.pk_client);", cn, tranz).ExecuteNonQuery();

                    

                    //Воссоздание внешних ключей
                    new MySqlCommand(@"ALTER TABLE `" + database + @"`.`mgo_results` ADD CONSTRAINT `mgo_clients_results` FOREIGN KEY `mgo_clients_results` (`UidClient`)
                                   REFERENCES `" + database + @"`.`mgo_clients` (`UidClient`) ON DELETE NO ACTION ON UPDATE NO ACTION;", cn, tranz).ExecuteNonQuery();


                    
                }
            }



            catch (Exception e)
            {
                errors = errors + "Ошибка обновления: " + e.ToString() + Environment.NewLine;
            }
            return errors;


        }

    }
}
