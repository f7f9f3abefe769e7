/*
 * Backfills mgo_add_history.date from tm on rows where date is null, announcing the step through
 * the updating handler. It returns the error text with any exception appended.
 */
using System;

using MySql.Data.MySqlClient;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    internal class UpdateAddHistory : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(MethodInfo.GetCurrentMethod().DeclaringType.Name));
                }

                // Rows that already have a date are left untouched, so a rerun changes only rows
                // whose date is still null.
                string sql = @"update mgo_add_history set date = tm where date is null;";

                new MySqlCommand(sql, cn, tranz).ExecuteNonQuery();
                new MySqlCommand(sql, cn, tranz).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errors = errors + "Ошибка обновления: " + ex + Environment.NewLine;
            }
            return errors;
        }
    }
}
