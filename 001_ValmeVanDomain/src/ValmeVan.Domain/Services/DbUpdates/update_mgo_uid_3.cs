/*
 * Copies each parent's GUID into the reference columns of its child rows by matching the old key
 * columns. The matches are keyovd to mgo_uvd, keyorg to mgo_ul, keykxo to mgo_kxo and keyohrobj to
 * mgo_ohrobj. It reads the own GUIDs that Update_mgo_uid_2 fills, and it runs under the same
 * mgo_clients.UidClient guard on the given transaction. An exception stops the remaining updates
 * and is appended to the error text.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_mgo_uid_3 : IDbUpdate
    {


        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {

                
                var cm = new MySqlCommand(@"
                        select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_clients' 
                        and column_name =  'UidClient'", cn, tranz);
                cm.Parameters.AddWithValue("@database", database);

                if (Int32.Parse(cm.ExecuteScalar().ToString()) <= 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));

                    //Обновление ссылочных ключей

                    new MySqlCommand("update `" + database + "`.`mgo_docset` u set u.UidUvd=(select o.UidUvd from `" + database + "`.`mgo_uvd` o where u.keyovd=o.keyovd);", cn, tranz).ExecuteNonQuery();
                    // Each update uses a correlated subquery. For a workers row with keyovd 5,
                    // UidUvd becomes the UidUvd of the mgo_uvd row whose keyovd is 5, or NULL if
                    // there is no such row. More than one match makes MySQL reject the statement.
                    new MySqlCommand("update `" + database + "`.`mgo_workers` u set u.UidUvd=(select o.UidUvd from `" + database + "`.`mgo_uvd` o where u.keyovd=o.keyovd);", cn, tranz).ExecuteNonQuery();



                    // mgo_ul is updated here as a child. The updates that follow read only its
                    // UidUl, which Update_mgo_uid_2 has already set.
                    new MySqlCommand("update `" + database + "`.`mgo_ul` u set u.UidUvd=(select o.UidUvd from `" + database + "`.`mgo_uvd` o where u.keyovd=o.keyovd);", cn, tranz).ExecuteNonQuery();

                    // mgo_uch, mgo_kli and mgo_kxo resolve their organisation row by keyorg.
                    new MySqlCommand("update `" + database + "`.`mgo_uch` u set u.UidUl=(select o.UidUl from `" + database + "`.`mgo_ul` o where u.keyorg=o.keyorg);", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_kli` u set u.UidUl=(select o.UidUl from `" + database + "`.`mgo_ul` o where u.keyorg=o.keyorg);", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_kxo` u set u.UidUl=(select o.UidUl from `" + database + "`.`mgo_ul` o where u.keyorg=o.keyorg);", cn, tranz).ExecuteNonQuery();

                    // mgo_kxo_or matches by keykxo, and its parent's UidKxo comes from
                    // Update_mgo_uid_2, not from this class.
                    new MySqlCommand("update `" + database + "`.`mgo_kxo_or` u set u.UidKxo=(select o.UidKxo from `" + database + "`.`mgo_kxo` o where u.keykxo=o.keykxo);", cn, tranz).ExecuteNonQuery();

                    new MySqlCommand("update `" + database + "`.`mgo_np` u set u.UidUl=(select o.UidUl from `" + database + "`.`mgo_ul` o where u.keyorg=o.keyorg);", cn, tranz).ExecuteNonQuery();
                    new MySqlCommand("update `" + database + "`.`mgo_ohrobj` u set u.UidUl=(select o.UidUl from `" + database + "`.`mgo_ul` o where u.keyorg=o.keyorg);", cn, tranz).ExecuteNonQuery();

                    // mgo_ohrobj_or takes the UidOhrobj of the mgo_ohrobj row with the same
                    // keyohrobj.
                    new MySqlCommand("update `" + database + "`.`mgo_ohrobj_or` u set u.UidOhrobj=(select o.UidOhrobj from `" + database + "`.`mgo_ohrobj` o where u.keyohrobj=o.keyohrobj);", cn, tranz).ExecuteNonQuery();
                    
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
