/*
 * Adds ten foreign keys. mgo_docset, mgo_workers and mgo_ul are linked to mgo_uvd by UidUvd;
 * mgo_np, mgo_uch, mgo_kli, mgo_ohrobj and mgo_kxo to mgo_ul by UidUl; mgo_ohrobj_or to mgo_ohrobj
 * by UidOhrobj; and mgo_kxo_or to mgo_kxo by UidKxo. The whole set runs only when
 * information_schema shows no UidClient column on mgo_clients in the given schema. Every statement
 * uses the caller's connection and transaction, and an exception stops the remaining statements
 * and is appended to the returned error text.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_mgo_uid_5 : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                var countCommand = new MySqlCommand(@"
                        select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_clients' 
                        and column_name =  'UidClient'", cn, tranz);
                countCommand.Parameters.AddWithValue("@database", database);
                // What decides whether this update runs is the absence of mgo_clients.UidClient;
                // none of the constraint names below is looked up first.
                if (int.Parse(countCommand.ExecuteScalar().ToString()) <= 0)
                {
                    // The listener is told once, with the class name Update_mgo_uid_5, before the
                    // first of the ten statements.
                    if (updating != null) updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
                    // Each template names the schema `valmevan`; Replace swaps that token for the
                    // given database with backticks doubled, so for database test every
                    // `valmevan`.`mgo_docset` becomes `test`.`mgo_docset`. A FOREIGN KEY needs a
                    // compatible, indexed referenced column, and with key checks on, every
                    // existing UidUvd value must match an mgo_uvd row or the ALTER fails.
                    var addForignKeyCommand = new MySqlCommand(@"ALTER TABLE `valmevan`.`mgo_docset` ADD CONSTRAINT `fk_docset_uvd` FOREIGN KEY `fk_docset_uvd` (`UidUvd`)
                                   REFERENCES `valmevan`.`mgo_uvd` (`UidUvd`) ON DELETE NO ACTION ON UPDATE NO ACTION;".Replace("`valmevan`", "`" + database.Replace("`", "``") + "`"), cn, tranz);
                    addForignKeyCommand.ExecuteNonQuery();

                    // NO ACTION on delete and update means an mgo_uvd row still referenced from
                    // mgo_workers cannot be deleted or have its UidUvd changed.
                    addForignKeyCommand = new MySqlCommand(@"ALTER TABLE `valmevan`.`mgo_workers` ADD CONSTRAINT `fk_workers_uvd` FOREIGN KEY `fk_workers_uvd` (`UidUvd`)
                                   REFERENCES `valmevan`.`mgo_uvd` (`UidUvd`) ON DELETE NO ACTION ON UPDATE NO ACTION;".Replace("`valmevan`", "`" + database.Replace("`", "``") + "`"), cn, tranz);
                    addForignKeyCommand.ExecuteNonQuery();
                    // mgo_ul is linked to mgo_uvd before the tables below are linked to mgo_ul,
                    // giving the chain mgo_uvd, then mgo_ul, then its dependants.
                    addForignKeyCommand = new MySqlCommand(@"ALTER TABLE `valmevan`.`mgo_ul` ADD CONSTRAINT `fk_ul_uvd` FOREIGN KEY `fk_ul_uvd` (`UidUvd`)
                                   REFERENCES `valmevan`.`mgo_uvd` (`UidUvd`) ON DELETE NO ACTION ON UPDATE NO ACTION;".Replace("`valmevan`", "`" + database.Replace("`", "``") + "`"), cn, tranz);
                    addForignKeyCommand.ExecuteNonQuery();

                    // This and the next three constraints all reference mgo_ul.UidUl, each from
                    // the table's own UidUl column.
                    addForignKeyCommand = new MySqlCommand(@"ALTER TABLE `valmevan`.`mgo_np` ADD CONSTRAINT `fk_np_ul` FOREIGN KEY `fk_np_ul` (`UidUl`)
                                   REFERENCES `valmevan`.`mgo_ul` (`UidUl`) ON DELETE NO ACTION ON UPDATE NO ACTION;".Replace("`valmevan`", "`" + database.Replace("`", "``") + "`"), cn, tranz);
                    addForignKeyCommand.ExecuteNonQuery();
                    addForignKeyCommand = new MySqlCommand(@"ALTER TABLE `valmevan`.`mgo_uch` ADD CONSTRAINT `fk_uch_ul` FOREIGN KEY `fk_uch_ul` (`UidUl`)
                                   REFERENCES `valmevan`.`mgo_ul` (`UidUl`) ON DELETE NO ACTION ON UPDATE NO ACTION;".Replace("`valmevan`", "`" + database.Replace("`", "``") + "`"), cn, tranz);
                    addForignKeyCommand.ExecuteNonQuery();
                    addForignKeyCommand = new MySqlCommand(@"ALTER TABLE `valmevan`.`mgo_kli` ADD CONSTRAINT `fk_kli_ul` FOREIGN KEY `fk_kli_ul` (`UidUl`)
                                   REFERENCES `valmevan`.`mgo_ul` (`UidUl`) ON DELETE NO ACTION ON UPDATE NO ACTION;".Replace("`valmevan`", "`" + database.Replace("`", "``") + "`"), cn, tranz);
                    addForignKeyCommand.ExecuteNonQuery();
                    addForignKeyCommand = new MySqlCommand(@"ALTER TABLE `valmevan`.`mgo_ohrobj` ADD CONSTRAINT `fk_ohrobj_ul` FOREIGN KEY `fk_ohrobj_ul` (`UidUl`)
                                   REFERENCES `valmevan`.`mgo_ul` (`UidUl`) ON DELETE NO ACTION ON UPDATE NO ACTION;".Replace("`valmevan`", "`" + database.Replace("`", "``") + "`"), cn, tranz);
                    addForignKeyCommand.ExecuteNonQuery();

                    // mgo_ohrobj_or depends on mgo_ohrobj, which was itself tied to mgo_ul by the
                    // previous statement.
                    addForignKeyCommand = new MySqlCommand(@"ALTER TABLE `valmevan`.`mgo_ohrobj_or` ADD CONSTRAINT `fk_ohrobj_or_ohr` FOREIGN KEY `fk_ohrobj_or_ohr` (`UidOhrobj`)
                                   REFERENCES `valmevan`.`mgo_ohrobj` (`UidOhrobj`) ON DELETE NO ACTION ON UPDATE NO ACTION;".Replace("`valmevan`", "`" + database.Replace("`", "``") + "`"), cn, tranz);
                    addForignKeyCommand.ExecuteNonQuery();

                    // mgo_kxo is tied to mgo_ul before mgo_kxo_or is tied to mgo_kxo below.
                    addForignKeyCommand = new MySqlCommand(@"ALTER TABLE `valmevan`.`mgo_kxo` ADD CONSTRAINT `fk_kxo_ul` FOREIGN KEY `fk_kxo_ul` (`UidUl`)
                                   REFERENCES `valmevan`.`mgo_ul` (`UidUl`) ON DELETE NO ACTION ON UPDATE NO ACTION;".Replace("`valmevan`", "`" + database.Replace("`", "``") + "`"), cn, tranz);
                    addForignKeyCommand.ExecuteNonQuery();
                    // Completes the second two-level chain: an mgo_kxo_or row must name an
                    // existing mgo_kxo row by UidKxo.
                    addForignKeyCommand = new MySqlCommand(@"ALTER TABLE `valmevan`.`mgo_kxo_or` ADD CONSTRAINT `fk_kxo_or_kxo` FOREIGN KEY `fk_kxo_or_kxo` (`UidKxo`)
                                   REFERENCES `valmevan`.`mgo_kxo` (`UidKxo`) ON DELETE NO ACTION ON UPDATE NO ACTION;".Replace("`valmevan`", "`" + database.Replace("`", "``") + "`"), cn, tranz);
                    addForignKeyCommand.ExecuteNonQuery();
                }

            }
            catch (Exception e)
            {
                // If, for example, the fourth ALTER throws, the first three statements have
                // already executed, the last six are skipped, and the exception text is added to
                // errors.
                errors += "Ошибка обновления: " + e.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
