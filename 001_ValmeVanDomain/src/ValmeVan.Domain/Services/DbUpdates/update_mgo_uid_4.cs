/*
 * Switches thirteen mgo_ tables to GUID primary keys. Each statement drops the current primary
 * key, makes the table's own Uid column the primary key, and keeps the old key columns unique
 * through a new named index. It expects the Uid columns from Update_mgo_uid_1 to hold distinct
 * values filled by Update_mgo_uid_2. It uses the same mgo_clients.UidClient guard and the given
 * transaction, and an exception stops the remaining tables and is appended to the returned text.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_mgo_uid_4 : IDbUpdate
    {


        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {


                // Only a count of 0, meaning mgo_clients has no UidClient yet, runs the key
                // changes.
                var cm = new MySqlCommand(@"
                        select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_clients' 
                        and column_name =  'UidClient'", cn, tranz);
                cm.Parameters.AddWithValue("@database", database);

                if (Int32.Parse(cm.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    //Удаление явных первичных ключей

                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_uvd` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidUvd`), ADD UNIQUE INDEX `u_keyovd`(`keyovd`);", database), cn, tranz).ExecuteNonQuery();
                    // Tables whose old key spans several columns keep that combination unique. For
                    // example, two mgo_address rows may share keyaddr only if their tip or dateot
                    // differ.
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_address` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidAddr`), ADD UNIQUE INDEX `u_keyaddr`(`keyaddr`, `tip`, `dateot`);", database), cn, tranz).ExecuteNonQuery();
                    // In mgo_docset, a given keyovd may appear once per tip.
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_docset` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidDocset`), ADD UNIQUE INDEX `u_keydocset`(`keyovd`, `tip`);", database), cn, tranz).ExecuteNonQuery();
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_kli` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidKli`), ADD UNIQUE INDEX `u_keykli`(`keykli`);", database), cn, tranz).ExecuteNonQuery();
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_kxo` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidKxo`), ADD UNIQUE INDEX `u_keykxo`(`keykxo`);", database), cn, tranz).ExecuteNonQuery();
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_kxo_or` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidKxoor`), ADD UNIQUE INDEX `u_keylistor`(`keylistor`);", database), cn, tranz).ExecuteNonQuery();
                    // In mgo_np, the pair keyorg and kindgun_code stays unique, so one
                    // organisation has at most one row per kindgun_code.
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_np` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidNp`), ADD UNIQUE INDEX `u_keynp`(`keyorg`, `kindgun_code`);", database), cn, tranz).ExecuteNonQuery();
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_ohrobj` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidOhrobj`), ADD UNIQUE INDEX `u_keyohrobj`(`keyohrobj`);", database), cn, tranz).ExecuteNonQuery();
                    // In mgo_ohrobj_or, one keyohrobj may appear once per code_gun.
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_ohrobj_or` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidOhror`), ADD UNIQUE INDEX `u_ohrobj_or`(`keyohrobj`, `code_gun`);", database), cn, tranz).ExecuteNonQuery();
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_prim` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidPrim`), ADD UNIQUE INDEX `u_keyprim`(`keyprim`, `dateprim`);", database), cn, tranz).ExecuteNonQuery();
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_services` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidServ`), ADD UNIQUE INDEX `u_services`(`keyobj`, `tip`);", database), cn, tranz).ExecuteNonQuery();
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_uch` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidUch`), ADD UNIQUE INDEX `u_keyuch`(`keyuch`);", database), cn, tranz).ExecuteNonQuery();
                    // A unique keyorg in mgo_ul matches the keyorg lookups that Update_mgo_uid_3
                    // makes for its child tables.
                    new MySqlCommand(String.Format(@"ALTER TABLE `{0}`.`mgo_ul` DROP PRIMARY KEY, ADD PRIMARY KEY USING BTREE(`UidUl`), ADD UNIQUE INDEX `u_keyorg`(`keyorg`);", database), cn, tranz).ExecuteNonQuery();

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
