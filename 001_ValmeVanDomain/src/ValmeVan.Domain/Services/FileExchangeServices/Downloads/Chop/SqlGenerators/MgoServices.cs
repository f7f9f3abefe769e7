/*
 * Aligns service ids (mgo_services.UidServ) in the tmp database with the main database for one
 * legal entity. Each service is scoped through its owning mgo_ohrobj row. GetUpdateUidServScript
 * pairs services that are missing by id on the other side, then rewrites history and the service
 * key. GetAddNotFoundServicesScript inserts the rest into main.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoServices : ICanChangeMyId
    {
        public string GetChangeMyIdSql(string dbName)
        {

            List<TableAndColumn> additionalTables = new List<TableAndColumn>();

            additionalTables.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));
            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_services", "UidServ", additionalTables);
        }



        /// <summary>
        /// Pairs need an equal UidOhrObj on both sides, so services under an object pair only after
        /// that object's id has been aligned. The owning ohrobj must also exist in the same
        /// database for the inner join. tip is compared with NULL as 0. The select is re-run inside
        /// each UPDATE, so mgo_services is rewritten last to keep the pairs visible to the history
        /// update.
        /// </summary>
        public static string GetUpdateUidServScript(Guid uidUl, string tmpDbName, string mainDbName)
        {
            var joinOnOnlyUidUlCondition = $@"
                SELECT tmp.UidServ as fromId, main.UidServ as toId from 
 
                (SELECT t1.* from `{tmpDbName}`.`mgo_services` as t1
                INNER JOIN `{tmpDbName}`.mgo_ohrobj AS oo ON t1.UidOhrobj = oo.UidOhrobj

                left join `{mainDbName}`.`mgo_services` as t2 on t1.UidServ = t2.UidServ AND t1.UidOhrobj = t2.UidOhrobj
                WHERE t2.UidServ IS NULL AND oo.UidUl = '{uidUl}' ) as tmp
 
                INNER JOIN 
 
                (SELECT t1.* from `{mainDbName}`.`mgo_services` as t1
                INNER JOIN `{mainDbName}`.mgo_ohrobj AS oo ON t1.UidOhrobj = oo.UidOhrobj
                left join `{tmpDbName}`.`mgo_services` as t2 on t1.UidServ = t2.UidServ AND t1.UidOhrobj = t2.UidOhrobj
                WHERE t2.UidServ IS NULL AND oo.UidUl = '{uidUl}' ) as main
 
                ON main.UidOhrObj = tmp.UidOhrObj 
                AND coalesce(main.tip,0) = coalesce(tmp.tip,0)
                group by tmp.UidOhrObj, tmp.tip";


            return $@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                
                
                UPDATE IGNORE `{tmpDbName}`.mgo_update_history as h INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{tmpDbName}`.`mgo_services` as k INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON k.UidServ = s.fromId SET k.UidServ = s.toId;
                

                COMMIT;
                SET foreign_key_checks = 1;
                ";
        }

        /// <summary>
        /// Copies tmp services absent from main by UidServ. INSERT IGNORE drops duplicate-key rows
        /// instead of failing, and t1.* needs matching column layouts.
        /// </summary>
        public static string GetAddNotFoundServicesScript(string tmpDbName, string mainDbName)
        {
            return $@"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{mainDbName}`.`mgo_services`
                SELECT t1.* from `{tmpDbName}`.`mgo_services` as t1
                        left join `{mainDbName}`.`mgo_services` as t2 on t1.UidServ = t2.UidServ
                        WHERE t2.UidServ IS NULL;
                SET foreign_key_checks = 1;
            ";
        }
    }
}
