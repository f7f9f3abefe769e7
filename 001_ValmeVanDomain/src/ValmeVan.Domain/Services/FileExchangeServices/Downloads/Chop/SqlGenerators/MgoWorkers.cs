/*
 * Produces the script that aligns mgo_workers ids in the tmp database with main for one UidUvd.
 * Workers missing by uid on each side are paired on equal login, with NULL taken as 0. The tmp uid
 * is then replaced first in mgo_update_history and then in mgo_workers.
 */
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;
using System;
using System.Linq;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoWorkers
    {
        public static string GetUpdateUidScript(Guid uidUvd, string tmpDbName, string mainDbName)
        {
            var joinOnOnlyUidUlCondition =
                $@"
                SELECT tmp.uid as fromId, main.uid as toId from 
 
                (SELECT t1.* from `{tmpDbName}`.`mgo_workers` as t1
                left join `{mainDbName}`.`mgo_workers` as t2 on t1.uid = t2.uid AND t1.UidUvd = t2.UidUvd
                WHERE t2.uid IS NULL AND t1.UidUvd = '{uidUvd}') as tmp
 
                INNER JOIN 
 
                (SELECT t1.* from `{mainDbName}`.`mgo_workers` as t1
                left join `{tmpDbName}`.`mgo_workers` as t2 on t1.uid = t2.uid AND t1.UidUvd = t2.UidUvd
                WHERE t2.uid IS NULL AND t1.UidUvd = '{uidUvd}') as main
 
                ON coalesce(main.login,0) = coalesce(tmp.login,0)
                group by tmp.login";


            // The pairing select is evaluated again per UPDATE, so mgo_workers must change last.
            // Otherwise the rewritten uid is found in main and the history update sees no pairs.
            return $@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                
                
                UPDATE IGNORE `{tmpDbName}`.mgo_update_history as h INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{tmpDbName}`.`mgo_workers` as k INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON k.uid = s.fromId SET k.uid = s.toId;

                COMMIT;
                SET foreign_key_checks = 1;
                ";
        }
    }
}
