/*
 * Aligns mgo_docset ids in the tmp database with the main database for one UidUvd. Docsets that
 * exist on only one side by id are paired by equal tip. Each tmp id is then replaced by its main
 * partner, first in the update history and then in mgo_docset. GetChangeMyIdSql registers the same
 * key and history column with CommonOps.
 */
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoDocset:ICanChangeMyId
    {
        public string GetChangeMyIdSql(string dbName)
        {

            List<TableAndColumn> additionalTables = new List<TableAndColumn>();

            additionalTables.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));
            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_docset", "UidDocset", additionalTables);
        }

        /// <summary>
        /// The pairing select is inlined into each UPDATE and evaluated again per statement, so
        /// mgo_docset has to be updated last. Once a tmp row takes the main id, the left join finds
        /// it in main and the pair disappears. group by tmp.tip keeps one pair per tip, and a NULL
        /// tip never matches.
        /// </summary>
        public static string GetUpdateUidDocsetScript(Guid uidUvd, string tmpDbName, string mainDbName)
        {
            var joinOnOnlyUidUlCondition = $@"
                SELECT tmp.UidDocset as fromId, main.UidDocset as toId from 
 
                (SELECT t1.* from `{tmpDbName}`.`mgo_docset` as t1
                left join `{mainDbName}`.`mgo_docset` as t2 on t1.UidDocset = t2.UidDocset AND t1.UidUvd = t2.UidUvd
                WHERE t2.UidDocset IS NULL AND t1.UidUvd = '{uidUvd}') as tmp
 
                INNER JOIN 
 
                (SELECT t1.* from `{mainDbName}`.`mgo_docset` as t1
                left join `{tmpDbName}`.`mgo_docset` as t2 on t1.UidDocset = t2.UidDocset AND t1.UidUvd = t2.UidUvd
                WHERE t2.UidDocset IS NULL AND t1.UidUvd = '{uidUvd}') as main
 
                ON main.tip = tmp.tip
                group by tmp.tip";


            return $@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                
                
                UPDATE IGNORE `{tmpDbName}`.mgo_update_history as h INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);


                UPDATE IGNORE `{tmpDbName}`.`mgo_docset` as k INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON k.UidDocset = s.fromId SET k.UidDocset = s.toId;
                

                COMMIT;
                SET foreign_key_checks = 1;
                ";
        }
    }
}
