/*
 * Recreates the admin account in mgo_workers: it deletes every row whose login is admin, checks
 * the count, and inserts one fresh admin row. The password is encoded by
 * SecurityUtilities.EncodePassword and passed as a parameter. All three commands share the
 * caller's connection and transaction, and any exception is appended to errors, which is returned.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Data.EF.Context;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_admin_1 : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                /* удаляем всех admin */
                new MySqlCommand(@"delete from mgo_workers where login = 'admin';", cn, tranz).ExecuteNonQuery();

                // The delete above runs first on the same connection and transaction, so this
                // count sees no admin rows. The insert branch therefore runs on each call unless
                // the delete itself threw.
                bool need_update = !(int.Parse(new MySqlCommand(@"select count(*) from mgo_workers where login = 'admin';", cn, tranz).ExecuteScalar().ToString()) > 0);

                if (need_update)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }

                    var login = "admin";
                    // EncodePassword's result is bound to @password below, where a null result is
                    // stored as an empty string.
                    var pass = ValmeVan.Domain.Utility.SecurityUtilities.EncodePassword("1");


                    // uid is generated by MySQL's UUID(), tip is 17, arc is 0 and can_write_delete
                    // is true. login is concatenated into the SQL text and holds the fixed value
                    // set just above.
                    var insert = new MySqlCommand(@"INSERT INTO `mgo_workers`
                            (`uid`,
                            `tip`,
                            `login`,
                            `password`,
                            f,
                            i,
                            arc,
                            can_write_delete)
                            VALUES
                            (
                            UUID(),
                            17,
                            '" + login + @"',
                            @password,
                            'admin',
                            'admin',
                            0,
                            true
                            );", cn, tranz);
                    insert.Parameters.AddWithValue("@password", pass ?? string.Empty);
                    insert.ExecuteNonQuery();
                }


            }
            catch (Exception exc)
            {
                errors += "Ошибка обновления: " + exc + Environment.NewLine;
            }
            return errors;
        }
    }
}
