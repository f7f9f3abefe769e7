/*
 * Renames the `mgo_uvd` column literally named `AnotherDbUploadDateTime datetime null` to
 * `AnotherDbUploadDateTime` and makes it a nullable DATETIME placed after `OlrrCode`. It runs on
 * each call with no check.
 */
using System;
using System.Reflection;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    internal class ChangeUvdAnotherDbUploadDateTime : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(MethodInfo.GetCurrentMethod().DeclaringType.Name));
                }

                // Once the rename has happened the old name no longer exists, so a later call
                // fails here and only adds an entry to errors.
                new MySqlCommand(@"ALTER TABLE `mgo_uvd` 
                    CHANGE COLUMN `AnotherDbUploadDateTime datetime null` `AnotherDbUploadDateTime` DATETIME NULL DEFAULT NULL AFTER `OlrrCode`;
                    "                    
                    , cn, tranz).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors = errors + "Ошибка обновления: " + ex + Environment.NewLine;
            }
            return errors;
        }
    }
}
