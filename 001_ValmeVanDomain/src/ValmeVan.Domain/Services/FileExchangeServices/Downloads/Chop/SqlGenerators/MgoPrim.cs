/*
 * Builds MySQL script text that merges mgo_prim rows from a temporary database into a main one.
 * GetUpdateUidPrimScript pairs tmp and main rows with the same ParentUid and dateprim but a
 * different UidPrim. It rewrites the tmp UidPrim, and history keys equal to it, to the main value.
 * GetAddNotFoundPrimScript then copies tmp rows whose UidPrim main lacks, which skips rows already
 * remapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Models.HistoryData;
using ValmeVan.Domain.Models.HistoryDataForInspector;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoPrim : ICanChangeMyId
    {
        /// <summary>
        /// Only the history keys are listed as holding UidPrim values.
        /// </summary>
        public string GetChangeMyIdSql(string dbName)
        {
            var columns = new List<TableAndColumn>();

            columns.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));

            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_prim", "UidPrim", columns);
        }

        public static string GetUpdateUidPrimScript(Guid uidUl, string tmpDbName, string mainDbName, Guid uidUvd)
        {
            // Here the fragment follows FROM and must expose mgo_prim rows under the alias t1,
            // unlike the document-set joins in the other generators.
            var selectForTmpDb = SqlGenerator.GetSelectForAllUlAddrDocPrim(uidUl, "mgo_prim", "t1", tmpDbName, uidUvd.ToString());
            var selectForMainDb = SqlGenerator.GetSelectForAllUlAddrDocPrim(uidUl, "mgo_prim", "t1", mainDbName, uidUvd.ToString());

            // Each side keeps rows whose (UidPrim, ParentUid) pair is missing on the other side.
            // The sides pair on ParentUid and dateprim, with NULL taken as 0, and GROUP BY leaves
            // one pair per combination. Example: tmp P1 and main P2 under parent X on the same
            // date give P1 -> P2.
            var selectSql = string.Format(
                @"
                SELECT tmp.UidPrim as fromId, main.UidPrim as toId from 
 
                (SELECT t1.* from {2}
                left join `{0}`.`mgo_prim` as t2 on t1.UidPrim = t2.UidPrim AND t1.ParentUid = t2.ParentUid
                WHERE t2.UidPrim IS NULL) as tmp
 
                INNER JOIN 
 
                (SELECT t1.* from {3}
                left join `{1}`.`mgo_prim` as t2 on t1.UidPrim = t2.UidPrim AND t1.ParentUid = t2.ParentUid
                WHERE t2.UidPrim IS NULL) as main
 
                ON coalesce(main.ParentUid,0) = coalesce(tmp.ParentUid ,0)
                AND coalesce(main.dateprim,0) = coalesce(tmp.dateprim,0)
                group by tmp.ParentUid, tmp.dateprim"
                , mainDbName, tmpDbName, selectForTmpDb, selectForMainDb);

            // The select is inlined and re-run by each UPDATE. History goes first, because once
            // mgo_prim holds P2 the (UidPrim, ParentUid) pair exists in main and the pair drops
            // out.
            return string.Format(@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                
                
                UPDATE IGNORE `{0}`.mgo_update_history as h INNER JOIN ({1}) as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{0}`.`mgo_prim` as k INNER JOIN ({1}) as s ON k.UidPrim = s.fromId SET k.UidPrim = s.toId;
                

                COMMIT;
                SET foreign_key_checks = 1;
                "
                , tmpDbName, selectSql);
        }

        /// <summary>
        /// {0} is the main database. Tmp rows whose UidPrim main lacks are inserted with foreign
        /// key checks off.
        /// </summary>
        public static string GetAddNotFoundPrimScript(string tmpDbName, string mainDbName)
        {
            return string.Format(
                @"   
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{0}`.`mgo_prim`
                SELECT t1.* from `{1}`.`mgo_prim` as t1
                        left join `{0}`.`mgo_prim` as t2 on t1.UidPrim = t2.UidPrim
                        WHERE t2.UidPrim IS NULL;
                SET foreign_key_checks = 1;
            ", mainDbName, tmpDbName);
        }
    }
}
