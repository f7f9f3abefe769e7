/*
 * Builds MySQL script text that merges mgo_doc documents from a temporary database into a main
 * one. GetSimilarRecordsSelect finds tmp and main documents that describe the same document under
 * different uidoc values. GetUpdateUidocScript stores those pairs in a tmpIds table and rewrites
 * uidoc in mgo_doc and in each referencing table, all inside the tmp database.
 * GetAddNotFoundDocScript then copies into main the tmp documents whose uidoc main lacks. After
 * the remap, matched documents carry the main uidoc and are skipped.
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
    public class MgoDoc : ICanChangeMyId
    {
        /// <summary>
        /// Nine (table, column) pairs hold mgo_doc uidoc values, and mgo_dd contributes both uidoc
        /// and list_uidoc. This list matches the tables rewritten in GetUpdateUidocScript, so a new
        /// referencing column belongs in both places.
        /// </summary>
        public string GetChangeMyIdSql(string dbName)
        {
            var columns = new List<TableAndColumn>();

            columns.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));
            columns.Add(new TableAndColumn("mgo_dd", "uidoc"));
            columns.Add(new TableAndColumn("mgo_dd", "list_uidoc"));
            columns.Add(new TableAndColumn("mgo_dg", "uidoc"));
            columns.Add(new TableAndColumn("mgo_dh", "uidoc"));
            columns.Add(new TableAndColumn("mgo_dk", "uidoc"));
            columns.Add(new TableAndColumn("mgo_docrekv", "uidoc"));
            columns.Add(new TableAndColumn("mgo_plata_doc", "uidoc"));
            columns.Add(new TableAndColumn("mgo_po", "uidoc"));

            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_doc", "uidoc", columns);
        }

        public static List<string> GetUpdateUidocScript(Guid uidUl, string tmpDbName, string mainDbName, Guid uidUvd)
        {
            var similarRecordsSelectSql = GetSimilarRecordsSelect(uidUl, tmpDbName, mainDbName, uidUvd);
            // The MakeTmpIdsFromClientsSearch fragment comes first in the script. It must leave a
            // tmpIds table with fromId and toId in the tmp database, because every UPDATE below
            // joins it.
            var tmpIdTableCreationScript = CommonOps.MakeTmpIdsFromClientsSearch(tmpDbName, similarRecordsSelectSql);

            // The pairs are read from tmpIds instead of being recomputed, so updating the
            // referencing tables, history and finally mgo_doc itself does not change which ids are
            // mapped. The text is split on ';' into statements, and the last element holds only
            // the whitespace after the final semicolon.
            return string.Format(
                @"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                {1}

                UPDATE IGNORE `{0}`.`mgo_dd` as k INNER JOIN `{0}`.tmpIds as s ON k.uidoc = s.fromId SET k.uidoc = s.toId;
                UPDATE IGNORE `{0}`.`mgo_dd` as k INNER JOIN `{0}`.tmpIds as s ON k.list_uidoc = s.fromId SET k.list_uidoc = s.toId;
                UPDATE IGNORE `{0}`.`mgo_dg` as k INNER JOIN `{0}`.tmpIds as s ON k.uidoc = s.fromId SET k.uidoc = s.toId;
                UPDATE IGNORE `{0}`.`mgo_dh` as k INNER JOIN `{0}`.tmpIds as s ON k.uidoc = s.fromId SET k.uidoc = s.toId;
                UPDATE IGNORE `{0}`.`mgo_dk` as k INNER JOIN `{0}`.tmpIds as s ON k.uidoc = s.fromId SET k.uidoc = s.toId;
                UPDATE IGNORE `{0}`.`mgo_docrekv` as k INNER JOIN `{0}`.tmpIds as s ON k.uidoc = s.fromId SET k.uidoc = s.toId;
                UPDATE IGNORE `{0}`.`mgo_plata_doc` as k INNER JOIN `{0}`.tmpIds as s ON k.uidoc = s.fromId SET k.uidoc = s.toId;
                UPDATE IGNORE `{0}`.`mgo_po` as k INNER JOIN `{0}`.tmpIds as s ON k.uidoc = s.fromId SET k.uidoc = s.toId;

                UPDATE IGNORE `{0}`.mgo_update_history as h INNER JOIN `{0}`.tmpIds as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);

                UPDATE IGNORE `{0}`.`mgo_doc` as k INNER JOIN `{0}`.tmpIds as s ON k.uidoc = s.fromId SET k.uidoc = s.toId;
                

                COMMIT;
                SET foreign_key_checks = 1;
                "
                , tmpDbName, tmpIdTableCreationScript).Split(';').ToList();
        }
        
        /// <summary>
        /// The aliases passed to GetWhereForAllUlAddrDocPrim must match those used in the query:
        /// tmp and main for the compared rows, d1 and d2 for the exclusion subqueries.
        /// </summary>
        public static string GetSimilarRecordsSelect(Guid uidUl, string tmpDbName, string mainDbName, Guid uidUvd)
        {
            var whereForTmpDb = SqlGenerator.GetWhereForAllUlAddrDocPrim("tmp", uidUl, tmpDbName, uidUvd.ToString());
            var whereToExcludeUserMatchesTmpDb = SqlGenerator.GetWhereForAllUlAddrDocPrim("d1", uidUl, tmpDbName, uidUvd.ToString());
            var whereForMainDb = SqlGenerator.GetWhereForAllUlAddrDocPrim("main", uidUl, mainDbName, uidUvd.ToString());
            var whereToExcludeUserMatchesMainDb = SqlGenerator.GetWhereForAllUlAddrDocPrim("d2", uidUl, mainDbName, uidUvd.ToString());

            // Documents pair when ParentUid, tipdoc, datedoc and nomdocstr are equal. This is
            // plain equality, so a NULL in any of these columns never matches. A main uidoc
            // already among the tmp database's selected documents is excluded, and so is a tmp
            // uidoc among main's. There is no grouping, so a tmp document equal to two main
            // documents yields two rows. Example: tmp X and main Y with the same parent, type,
            // date and number, each absent on the other side, give X -> Y.
            return string.Format(
                @"
                SELECT tmp.uidoc as fromId, main.uidoc as toId from 
                
                `{0}`.mgo_doc as main JOIN `{1}`.mgo_doc as tmp
                
                ON main.ParentUid = tmp.ParentUid 
                AND main.tipdoc = tmp.tipdoc
                AND main.datedoc = tmp.datedoc
                AND main.nomdocstr = tmp.nomdocstr

                WHERE main.uidoc NOT IN (SELECT uidoc FROM `{1}`.mgo_doc as d1 WHERE {4}) 
                AND tmp.uidoc NOT IN (SELECT uidoc FROM `{0}`.mgo_doc as d2 WHERE {5})
                AND ({2})
                AND ({3})
                "
                , mainDbName, tmpDbName, whereForTmpDb, whereForMainDb, whereToExcludeUserMatchesTmpDb, whereToExcludeUserMatchesMainDb);
        }

        /// <summary>
        /// {0} is the main database. Tmp documents whose uidoc main lacks are inserted, with
        /// foreign key checks off. INSERT IGNORE skips rows that hit another unique key.
        /// </summary>
        public static string GetAddNotFoundDocScript(string tmpDbName, string mainDbName)
        {
            return string.Format(
                @"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{0}`.`mgo_doc`
                SELECT t1.* from `{1}`.`mgo_doc` as t1
                        left join `{0}`.`mgo_doc` as t2 on t1.uidoc = t2.uidoc
                        WHERE t2.uidoc IS NULL;
                SET foreign_key_checks = 1;
            ", mainDbName, tmpDbName);
        }
    }
}
