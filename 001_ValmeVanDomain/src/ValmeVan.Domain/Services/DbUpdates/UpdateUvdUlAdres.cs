/*
 * Runs four data corrections in order against `mgo_ul`, `mgo_uvd` and `mgo_address` in the
 * caller's transaction. The first failure skips the rest and is appended to errors.
 */
using System;
using MySql.Data.MySqlClient;

using System.Reflection;
using System.Xml.Serialization;

namespace ValmeVan.Domain.Services.DbUpdates
{
    class UpdateUvdUlAdres : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try {
                if (updating != null)
                {
                    updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                }

                // Multi-table update: each `mgo_ul` row takes `region` from the `mgo_uvd` row with
                // the same `UidUvd`, but only where `KodRegion` is still NULL, so values already
                // set are kept.
                var cmddd = new MySqlCommand(@"
update mgo_ul, mgo_uvd set mgo_ul.KodRegion = mgo_uvd.region 
where mgo_ul.UidUvd = mgo_uvd.UidUvd and mgo_ul.KodRegion IS NULL;
", cn, tranz);
                cmddd.ExecuteNonQuery();

                // Moves tiporg 3 to 107 only for rows with pr_status 1; other tiporg 3 rows keep
                // their value.
                cmddd = new MySqlCommand(@"
update mgo_ul set tiporg = 107 where tiporg = 3 and pr_status = 1;
", cn, tranz);
                cmddd.ExecuteNonQuery();

                // One command text carries two statements. The first expands the short name form
                // in `name_uvd` and the second shortens the long form in `name_bellator`, both
                // only for region '77'.
                cmddd = new MySqlCommand(@"
update mgo_uvd SET name_uvd=replace(name_uvd, 'ГУ Росгвардии', 'Главного управления Росгвардии') WHERE region='77';
update mgo_uvd SET name_bellator=replace(name_bellator, 'Главного управления Росгвардии', 'ГУ Росгвардии') WHERE region='77';
", cn, tranz);
                cmddd.ExecuteNonQuery();

                // Fills missing address region codes from `mgo_slovkodregion` when
                // `RegionFromAdres` occurs inside `na_cd_reg`; locate returns its 1-based
                // position, or 0 when it is absent. Addresses with no dot in `na_cd_reg` and
                // dictionary rows coded '00' are excluded.
                cmddd = new MySqlCommand(@"
update mgo_address a, mgo_slovkodregion r SET a.KodRegion=r.kodregion 
WHERE a.KodRegion IS NULL and na_cd_reg LIKE '%.%' and r.kodregion<>'00' and locate(r.RegionFromAdres,a.na_cd_reg,1)>0;
", cn, tranz);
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
