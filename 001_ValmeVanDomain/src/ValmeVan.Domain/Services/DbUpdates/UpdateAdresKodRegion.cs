/*
 * Rewrites every `mgo_address` row whose `KodRegion` is '91' to '82', reporting progress first and
 * collecting any failure in errors.
 */
using System;
using MySql.Data.MySqlClient;

using System.Reflection;
using System.Xml.Serialization;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class UpdateAdresKodRegion : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                }

                // Only exact matches change, so a second run touches only rows written with '91'
                // since the first.
                var cmddd = new MySqlCommand(@"update mgo_address SET KodRegion='82' WHERE KodRegion='91';", cn, tranz);
                cmddd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors += "Ошибка обновления: " + ex.ToString() + System.Environment.NewLine;
            }
            return errors;
        }

    }
}
