/*
 * Extends mgo_ohrobj with two BIT flags, IsOruzh and IsSpec, and three code columns, each code
 * column with its own index, when KodRegion is missing. After the ALTER it sets the flags from the
 * existing oruzh text column. The ALTER must come first because both UPDATEs write to the new flag
 * columns.
 */
using System;
using System.Linq;
using System.Data.Entity;
using System.Data.Common;
using Ninject;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class AddToObjKodRegionUidUvd : IDbUpdate
    {
        public string Execute( string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                MySqlCommand countCommand = new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_ohrobj' 
                        and column_name =  'KodRegion'", cn, tranz);
                countCommand.Parameters.AddWithValue("@database", database);
                object obj = countCommand.ExecuteScalar();
                if (int.Parse(obj.ToString()) == 0)
                {
                    if (updating != null)
                        updating(null, new DbUpdatesService.UpdateInformation(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // All five columns and three indexes are added in one statement, so the
                    // KodRegion probe stands for the whole set. The flags default to b'0', so rows
                    // that neither UPDATE below touches read as false.
                    new MySqlCommand(@"ALTER TABLE `mgo_ohrobj`
                                            ADD COLUMN `IsOruzh` BIT(1) NULL DEFAULT b'0',
	                                        ADD COLUMN `IsSpec` BIT(1) NULL DEFAULT b'0',
											ADD COLUMN `KodRegion` CHAR(5) NULL DEFAULT NULL,
                                            ADD COLUMN `UidUvd` CHAR(36) NULL DEFAULT NULL,
                                            ADD COLUMN `PoliceDepCode` CHAR(10) NULL DEFAULT NULL,
                                            ADD INDEX `Index_KodRegion` (`KodRegion`),
                                            ADD INDEX `Index_UidUvd` (`UidUvd`),
											ADD INDEX `Index_PoliceDepCode` (`PoliceDepCode`);", cn, tranz).ExecuteNonQuery();
                    // IsOruzh is set for oruzh "1" or "3"; with the next UPDATE, "3" sets both
                    // flags, "1" sets only IsOruzh, "2" sets only IsSpec, and any other value or
                    // NULL leaves both false.
                    new MySqlCommand(@"update mgo_ohrobj set IsOruzh=true where oruzh in (""1"", ""3"");", cn, tranz).ExecuteNonQuery();
                    // IsSpec is set for oruzh "2" or "3"; the two UPDATEs touch separate columns,
                    // so their order does not change the result.
                    new MySqlCommand(@"update mgo_ohrobj set IsSpec=true where oruzh in (""2"", ""3"");", cn, tranz).ExecuteNonQuery();
                };
            }
            catch (Exception ex)
            {
                // A failure between the ALTER and the flag UPDATEs leaves the columns with their
                // default false values; the text is returned in errors.
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }
            return errors;
        }
    }
}
