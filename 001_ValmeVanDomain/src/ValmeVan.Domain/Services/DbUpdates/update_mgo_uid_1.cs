/*
 * Prepares the mgo_ tables for GUID keys. It drops foreign keys between them and adds nullable
 * CHAR(36) columns: an own GUID per table, plus a parent GUID where rows point at a parent row.
 * The columns are left empty here. Update_mgo_uid_2 fills the own GUIDs, Update_mgo_uid_3 copies
 * parent GUIDs, and Update_mgo_uid_4 turns the own GUIDs into primary keys. All of them share this
 * guard on mgo_clients.UidClient, a column that Update_mgo_uid_6_clients adds. Every statement
 * names the schema explicitly and runs on the given transaction. The first exception stops the
 * remaining statements and is appended to the error text.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_mgo_uid_1 : IDbUpdate
    {


        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {

                
                // The guard checks mgo_clients.UidClient, a column this class does not add, so the
                // step is skipped only once Update_mgo_uid_6_clients has added that column.
                var cm = new MySqlCommand(@"
                        select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_clients' 
                        and column_name =  'UidClient'", cn, tranz);
                cm.Parameters.AddWithValue("@database", database);

                // A count of 0 means UidClient is missing and the migration runs; a count of 1
                // skips it.
                if (Int32.Parse(cm.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));


                    //Удаление ссылочных ключей
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_docset` DROP FOREIGN KEY `mgo_uvd_docset`;", cn, tranz).ExecuteNonQuery();
                    // These constraints are removed before Update_mgo_uid_4 drops and replaces the
                    // primary keys of the same tables.
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_workers` DROP FOREIGN KEY `mgo_uvd_workers`;", cn, tranz).ExecuteNonQuery();
                    
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_kli` DROP FOREIGN KEY `mgo_kli_ul`;", cn, tranz).ExecuteNonQuery();

                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_kxo` DROP FOREIGN KEY `mgo_kxo_org`;", cn, tranz).ExecuteNonQuery();

                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_kxo_or` DROP FOREIGN KEY `mgo_kxo_or_kxo`;", cn, tranz).ExecuteNonQuery();

                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_np` DROP FOREIGN KEY `mgo_np_o`;", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_ohrobj` DROP FOREIGN KEY `mgo_ohrobj_ul`;", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_ohrobj_or` DROP FOREIGN KEY `mgo_ohrobj_or_oh`;", cn, tranz).ExecuteNonQuery();

                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_uch` DROP FOREIGN KEY `mgo_uch_ul`;", cn, tranz).ExecuteNonQuery();



                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_ul` DROP FOREIGN KEY `mgo_uvd_ul`;", cn, tranz).ExecuteNonQuery();



                    //Добавление GUID-полей

                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_uvd` ADD COLUMN `UidUvd` CHAR(36) AFTER `keyovd`;", cn, tranz).ExecuteNonQuery();
                    // mgo_address, mgo_prim and mgo_services get only an own GUID column and no
                    // parent GUID, so Update_mgo_uid_3 links no parent for them.
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_address` ADD COLUMN `UidAddr` CHAR(36) AFTER `dateot`;", cn, tranz).ExecuteNonQuery();
                    // mgo_docset gets both its own UidDocset and a UidUvd column, which
                    // Update_mgo_uid_3 fills from mgo_uvd by matching keyovd.
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_docset` ADD COLUMN `UidDocset` CHAR(36) AFTER `tip`, ADD COLUMN `UidUvd` CHAR(36) AFTER `UidDocset`;", cn, tranz).ExecuteNonQuery();
                    // mgo_workers gets only the parent column UidUvd and no own GUID. For that
                    // reason Update_mgo_uid_2 does not touch it and Update_mgo_uid_4 leaves its
                    // primary key as it is.
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_workers` ADD COLUMN `UidUvd` CHAR(36) AFTER `keyovd`;", cn, tranz).ExecuteNonQuery();
                    // The second ADD places the parent column AFTER the own key that the first ADD
                    // of the same statement creates, so the two clauses must stay in this order.
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_kli` ADD COLUMN `UidKli` CHAR(36) AFTER `keykli`, ADD COLUMN `UidUl` CHAR(36) AFTER `UidKli`;", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_kxo` ADD COLUMN `UidKxo` CHAR(36) AFTER `keykxo`, ADD COLUMN `UidUl` CHAR(36) AFTER `UidKxo`;", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_kxo_or` ADD COLUMN `UidKxoor` CHAR(36) AFTER `keylistor`, ADD COLUMN `UidKxo` CHAR(36) AFTER `UidKxoor`;", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_np` ADD COLUMN `UidNp` CHAR(36) AFTER `kindgun_code`, ADD COLUMN `UidUl` CHAR(36) AFTER `UidNp`;", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_ohrobj` ADD COLUMN `UidOhrobj` CHAR(36) AFTER `keyohrobj`, ADD COLUMN `UidUl` CHAR(36) AFTER `UidOhrobj`;", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_ohrobj_or` ADD COLUMN `UidOhror` CHAR(36) AFTER `code_gun`, ADD COLUMN `UidOhrobj` CHAR(36) AFTER `UidOhror`;", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_prim` ADD COLUMN `UidPrim` CHAR(36) AFTER `dateprim`;", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_services` ADD COLUMN `UidServ` CHAR(36) AFTER `tip`;", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_uch` ADD COLUMN `UidUch` CHAR(36) AFTER `keyuch`, ADD COLUMN `UidUl` CHAR(36) AFTER `UidUch`;", cn, tranz).ExecuteNonQuery();
                    // mgo_ul is both a child, through UidUvd from mgo_uvd, and the parent whose
                    // UidUl Update_mgo_uid_3 copies into mgo_uch, mgo_kli, mgo_kxo, mgo_np and
                    // mgo_ohrobj.
                    new MySqlCommand("ALTER TABLE `" + database + "`.`mgo_ul` ADD COLUMN `UidUl` CHAR(36) AFTER `keyorg`, ADD COLUMN `UidUvd` CHAR(36) AFTER `UidUl`;", cn, tranz).ExecuteNonQuery();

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
