/*
 * Changes `vidana_code` from '91' to '82' in `mgo_doc`, limited to rows whose `tipdoc` is 1, 7, 24
 * or 35.
 */
using System;
using MySql.Data.MySqlClient;

using System.Reflection;
using System.Xml.Serialization;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class UpdateDocKodRegion : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null) {
                    updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                }

                // A row with tipdoc 7 and vidana_code '91' becomes '82', while a row with tipdoc 2
                // and the same code stays as it is. Rows already converted no longer match, so a
                // rerun leaves them alone.
                string sQuery = @"update mgo_doc SET vidana_code='82' WHERE tipdoc in (1, 7, 24, 35) and vidana_code='91';";
                var cmddd = new MySqlCommand(sQuery, cn, tranz);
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
