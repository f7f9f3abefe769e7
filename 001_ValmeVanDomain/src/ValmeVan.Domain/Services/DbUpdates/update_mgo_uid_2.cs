/*
 * Gives every existing row of the mgo_ tables a fresh UUID() in the own GUID column that
 * Update_mgo_uid_1 adds, and leaves the parent-reference columns untouched. It uses the same
 * mgo_clients.UidClient guard and the given transaction. An exception stops the remaining updates
 * and is appended to the returned text.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_mgo_uid_2 : IDbUpdate
    {


        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {

                
                // Every run that passes this guard overwrites each own GUID with a new UUID(),
                // because the check does not look at the columns filled here.
                var cm = new MySqlCommand(@"
                        select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_clients' 
                        and column_name =  'UidClient'", cn, tranz);
                cm.Parameters.AddWithValue("@database", database);

                // Only a count of 0, meaning UidClient is absent, lets the updates run.
                if (Int32.Parse(cm.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));






                    //Обновление GUID-полей

                    new MySqlCommand("update `" + database + "`.`mgo_uvd` set UidUvd=uuid();", cn, tranz).ExecuteNonQuery();
                    // UUID() is evaluated per row, so each row gets a distinct value, which
                    // Update_mgo_uid_4 needs when it makes these columns primary keys.
                    new MySqlCommand("update `" + database + "`.`mgo_address` set UidAddr=uuid();", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_docset` set UidDocset=uuid();", cn, tranz).ExecuteNonQuery();
                    // Parents such as mgo_uvd, mgo_ul, mgo_kxo and mgo_ohrobj must be filled here
                    // before Update_mgo_uid_3 copies their GUIDs; otherwise the children would
                    // receive NULL.
                    new MySqlCommand("update `" + database + "`.`mgo_kli` set UidKli=uuid();", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_kxo` set UidKxo=uuid();", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_kxo_or` set UidKxoor=uuid();", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_np` set UidNp=uuid();", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_ohrobj` set UidOhrobj=uuid();", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_ohrobj_or` set UidOhror=uuid();", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_prim` set UidPrim=uuid();", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_services` set UidServ=uuid();", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_uch` set UidUch=uuid();", cn, tranz).ExecuteNonQuery();
                    // mgo_workers is absent from this list because it has only the parent column
                    // UidUvd and no own GUID.
                    new MySqlCommand("update `" + database + "`.`mgo_ul` set UidUl=uuid();", cn, tranz).ExecuteNonQuery();


                    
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
