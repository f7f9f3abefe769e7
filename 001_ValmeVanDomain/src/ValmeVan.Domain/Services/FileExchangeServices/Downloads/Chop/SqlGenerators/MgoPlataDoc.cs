/*
 * Builds MySQL script text that merges mgo_plata_doc rows from a temporary database into a main
 * one. GetUpdateUidScript pairs tmp and main rows of the selected documents that agree on uidoc,
 * pr_task and date_pay but differ in uid. It rewrites the tmp uid, and history keys equal to it,
 * to the main value. GetAddNotFoundDocScript then copies tmp rows main still lacks. After the
 * remap, paired rows carry the main uid and are not copied twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.HistoryData;
using ValmeVan.Domain.Models.HistoryDataForInspector;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoPlataDoc : ICanChangeMyId
    {
        /// <summary>
        /// Only the history keys are listed as holding mgo_plata_doc uid values.
        /// </summary>
        public string GetChangeMyIdSql(string dbName)
        {
            var columns = new List<TableAndColumn>();

            columns.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));

            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_plata_doc", "uid", columns);
        }

        public static string GetUpdateUidScript(Guid uidUl, string tmpDbName, string mainDbName, Guid uidUvd)
        {
            // The document-set fragment is placed after INNER JOIN and joined on doc.uidoc, so it
            // must expose a source aliased doc. The two calls differ only in the database read.
            var selectForTmpDb = SqlGenerator.GetSelectForAllUlAddrDocPrim(uidUl, "mgo_doc", "doc", tmpDbName, uidUvd.ToString());
            var selectForMainDb = SqlGenerator.GetSelectForAllUlAddrDocPrim(uidUl, "mgo_doc", "doc", mainDbName, uidUvd.ToString());

            // Each side keeps rows whose (uid, uidoc) pair is missing on the other side. The sides
            // pair on uidoc, pr_task and date_pay, with NULL taken as 0, and GROUP BY leaves one
            // pair per combination. Example: tmp (A, D, task 1, date T) and main (B, D, task 1,
            // date T) give A -> B.
            var selectSql = string.Format(
                @"
                SELECT tmp.uid as fromId, main.uid as toId from 
 
                (SELECT t1.* from `{1}`.`mgo_plata_doc` as t1
                INNER JOIN {2} ON doc.uidoc = t1.uidoc
                left join `{0}`.`mgo_plata_doc` as t2 on t1.uid = t2.uid AND t1.uidoc = t2.uidoc
                WHERE t2.uid IS NULL) as tmp
 
                INNER JOIN 
 
                (SELECT t1.* from `{0}`.`mgo_plata_doc` as t1
                INNER JOIN {3} ON doc.uidoc = t1.uidoc
                left join `{1}`.`mgo_plata_doc` as t2 on t1.uid = t2.uid AND t1.uidoc = t2.uidoc
                WHERE t2.uid IS NULL) as main
 
                ON coalesce(main.uidoc,0) = coalesce(tmp.uidoc ,0)
                AND coalesce(main.pr_task,0) = coalesce(tmp.pr_task,0) 
                AND coalesce(main.date_pay ,0)= coalesce(tmp.date_pay,0)
                group by tmp.uidoc, tmp.pr_task, tmp.date_pay"
                , mainDbName, tmpDbName, selectForTmpDb, selectForMainDb);

            // The select is inlined and re-run by each UPDATE. History comes first because once
            // the payment uid becomes B, its (uid, uidoc) pair exists in main and the pair
            // vanishes from the select. Only the tmp database is modified.
            return string.Format(@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                
                
                UPDATE IGNORE `{0}`.mgo_update_history as h INNER JOIN ({1}) as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{0}`.`mgo_plata_doc` as k INNER JOIN ({1}) as s ON k.uid = s.fromId SET k.uid = s.toId;
                

                COMMIT;
                SET foreign_key_checks = 1;
                ", tmpDbName, selectSql);
        }

        /// <summary>
        /// {0} is the main database. Tmp rows whose uid main lacks are inserted there, with foreign
        /// key checks off.
        /// </summary>
        public static string GetAddNotFoundDocScript(string tmpDbName, string mainDbName)
        {
            return string.Format(
                @"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{0}`.`mgo_plata_doc`
                SELECT t1.* from `{1}`.`mgo_plata_doc` as t1
                        left join `{0}`.`mgo_plata_doc` as t2 on t1.uid = t2.uid
                        WHERE t2.uid IS NULL;
                SET foreign_key_checks = 1;
            ", mainDbName, tmpDbName);
        }
    }
}
