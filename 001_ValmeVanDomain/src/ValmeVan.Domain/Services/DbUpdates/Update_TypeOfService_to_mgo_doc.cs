/*
 * Adds sixteen bit columns with default 0 to `mgo_doc`: `chodservice1` to `chodservice8` and
 * `chddservice1` to `chddservice8`, when the schema lacks the first of them. The lookup and the
 * ALTER both run on the caller's connection and transaction. The progress event is raised with
 * this class's name just before the change. Any exception is folded into the returned error text
 * instead of being thrown.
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
    class Update_TypeOfService_to_mgo_doc : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                //Проверка, есть ли колонка «chodservice1»
                string sql = @"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_doc' 
                        and column_name =  'chodservice1'";


                var command = new MySqlCommand(sql, cn, tranz);
                command.Parameters.AddWithValue("@database", database);
                // Only `chodservice1` is checked; if it exists none of the sixteen columns is
                // added, so all sixteen depend on being created together by the single statement
                // below.
                var count = int.Parse(command.ExecuteScalar().ToString());
                if (count < 1)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // These columns are declared without NOT NULL, so they accept NULL, while
                    // existing rows receive the default 0.
                    new MySqlCommand(@"ALTER TABLE `mgo_doc`
                        ADD COLUMN `chodservice1` BIT(1) DEFAULT 0,ADD COLUMN `chodservice2` BIT(1) DEFAULT 0,ADD COLUMN `chodservice3` BIT(1) DEFAULT 0,
                        ADD COLUMN `chodservice4` BIT(1) DEFAULT 0,ADD COLUMN `chodservice5` BIT(1) DEFAULT 0,ADD COLUMN `chodservice6` BIT(1) DEFAULT 0,
                        ADD COLUMN `chodservice7` BIT(1) DEFAULT 0,ADD COLUMN `chodservice8` BIT(1) DEFAULT 0,
                        ADD COLUMN `chddservice1` BIT(1) DEFAULT 0,ADD COLUMN `chddservice2` BIT(1) DEFAULT 0,ADD COLUMN `chddservice3` BIT(1) DEFAULT 0,
                        ADD COLUMN `chddservice4` BIT(1) DEFAULT 0,ADD COLUMN `chddservice5` BIT(1) DEFAULT 0,ADD COLUMN `chddservice6` BIT(1) DEFAULT 0,
                        ADD COLUMN `chddservice7` BIT(1) DEFAULT 0,ADD COLUMN `chddservice8` BIT(1) DEFAULT 0", cn, tranz).ExecuteNonQuery();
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
