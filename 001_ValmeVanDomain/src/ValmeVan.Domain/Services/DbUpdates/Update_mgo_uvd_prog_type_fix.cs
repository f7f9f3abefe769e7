/*
 * Brings mgo_uvd.prog_type in line with pr_chop. Rows whose prog_type is NULL, or below 2 and
 * unequal to pr_chop read as an unsigned number, are set to that number. Values of 2 or more are
 * left alone. A count with the same condition runs first, so the listener is notified and the
 * UPDATE issued only when some row needs it. Both commands share the caller's connection and
 * transaction.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class Update_mgo_uvd_prog_type_fix : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // For prog_type NULL the comparison yields NULL rather than true, so the separate
                // IS NULL test is needed to pick up those rows.
                if (int.Parse(new MySqlCommand(@"
                        select count(*) from mgo_uvd 
                        where (prog_type <> CAST(pr_chop AS UNSIGNED) 
                        AND prog_type < 2) OR prog_type IS NULL", cn, tranz).ExecuteScalar().ToString()) > 0)
                {
                    if (updating != null) updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
                    // Traced: pr_chop 1 with prog_type 0 becomes 1; prog_type NULL becomes
                    // pr_chop's value; prog_type 2 or 5 fails "< 2" and is kept as is.
                    var addComand = new MySqlCommand(@"UPDATE mgo_uvd 
                        SET prog_type = CAST(pr_chop AS UNSIGNED)
                        WHERE (prog_type <> CAST(pr_chop AS UNSIGNED) AND prog_type < 2) OR prog_type IS NULL;", cn, tranz);
                    addComand.ExecuteNonQuery();
                }

            }
            catch (Exception e)
            {
                // A failure in either the count or the UPDATE ends up here and is returned as
                // text, not thrown.
                errors += "Ошибка обновления: " + e.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
