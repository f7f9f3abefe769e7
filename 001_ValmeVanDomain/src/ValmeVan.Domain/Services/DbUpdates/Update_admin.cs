/*
 * Ensures `mgo_workers` has a worker whose login is `admin`, inserting one if none exists. The
 * password is stored as the output of SecurityUtilities.EncodePassword on a fixed string, bound as
 * a parameter, and the row gets can_write_delete true and arc 0. Like the other updates, it uses
 * the caller's connection and transaction and returns the incoming error text with any exception
 * appended.
 */
using AutoUpdaterDotNET;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services.DatabaseService;
using ValmeVan.Domain.Utility;
using System;

using System.Linq;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_admin : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                string sql = @"select count(*) from mgo_workers where login = 'admin';";

                // This check reads worker rows, not information_schema, so `database` is not used;
                // any count above zero skips the insert.
                var count = int.Parse(new MySqlCommand(sql, cn, tranz).ExecuteScalar().ToString());
                if (count < 1)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    string md5Pass = SecurityUtilities.EncodePassword("1");
                    // `uid` comes from MySQL's UUID() at insert time, `tip` is fixed at 17, and
                    // the literal 'admin' also fills `f` and `i`.
                    var insertCommand = new MySqlCommand(@"INSERT INTO `mgo_workers`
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
                            'admin',
                            @password,
                            'admin',
                            'admin',
                            0,
                            true
                            );", cn, tranz);
                    insertCommand.Parameters.AddWithValue("@password", md5Pass);
                    insertCommand.ExecuteNonQuery();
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
