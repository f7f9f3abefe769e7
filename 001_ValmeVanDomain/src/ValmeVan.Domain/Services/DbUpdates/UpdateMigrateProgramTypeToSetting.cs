/*
 * Copies a program-type value into mgo_settings as the ProgramType row, unless that row already
 * exists. Execute counts ProgramType rows, raises updating with the class name, reads prog_type
 * from the current mgo_uvd row (defaulting to 1), and inserts it as text. mgo_settings must exist
 * beforehand, which UpdateAddSettings provides; otherwise the error is appended to errors.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Data.EF.Context;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class UpdateMigrateProgramTypeToSetting : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {

                // The schema name goes into the SQL text with its backticks doubled, so it stays
                // one quoted identifier; a null database becomes empty. A count above 0 means
                // ProgramType is already stored and nothing more runs.
                bool need_update = !(int.Parse(new MySqlCommand(string.Format(@"
                        select count(*) from `{0}`.`mgo_settings` where  PropertyName='{1}'", (database ?? string.Empty).Replace("`", "``"), "ProgramType"), cn, tranz).ExecuteScalar().ToString())
                        > 0);

                if (need_update)
                {
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // The value comes from the mgo_uvd row marked pr_cur='1'. When no row matches,
                    // ExecuteScalar gives null and the ?? picks 1.
                    var programType = (byte?)new MySqlCommand(string.Format(@"
                        select prog_type from `mgo_uvd` where pr_cur='1'"), cn).ExecuteScalar() ?? 1;

                    // PropertyName is fixed and programType is a number, so the formatted text
                    // holds only these two values. For example, prog_type 3 gives VALUES
                    // ('ProgramType', '3').
                    MySqlCommand command = new MySqlCommand(string.Format(@"INSERT INTO mgo_settings
	                    (PropertyName, PropertyValue)
	                    VALUES ('{0}', '{1}');", "ProgramType", programType), cn, tranz);
                    command.ExecuteNonQuery();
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
