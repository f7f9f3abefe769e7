/*
 * Builds MySQL text for mgo_kxo_or rows in two flows. For inspector questions,
 * GetSelectDataForQuestion lists rows whose sostor differs between two databases.
 * GetInspectorQuestion turns each result row into an UpdateQuestionData whose UPDATE applies the
 * new status, and it reads the column aliases that select produces. For merging,
 * GetUpdateUidKxoorScript rewrites tmp UidKxoor values to those of matching main rows inside the
 * tmp database. GetAddNotFoundKxoOrScript then copies the tmp rows that main still lacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using MySqlHelper = MySql.Data.MySqlClient.MySqlHelper;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.HistoryData;
using ValmeVan.Domain.Models.HistoryDataForInspector;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoKxoOr : ICanGenerateInspectorQuestion, ICanChangeMyId
    {
        /// <summary>
        /// The history keys and mgo_dg.UidKxoor are the columns listed as holding UidKxoor values.
        /// </summary>
        public string GetChangeMyIdSql(string dbName)
        {
            var columns = new List<TableAndColumn>();

            columns.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));
            columns.Add(new TableAndColumn("mgo_dg", "UidKxoor"));

            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_kxo_or", "UidKxoor", columns);
        }

        /// <summary>
        /// mainSql is placed after INNER JOIN and referenced as gh, so it must supply
        /// EntityTypeName and EntityKeys under that alias. k is the target row and tk the source
        /// row with the same UidKxoor. Status texts come from mgo_slov by LEFT JOIN, so a missing
        /// entry gives NULL text but keeps the row. COALESCE makes NULL and 0 count as equal.
        /// Example: k.sostor 1 and tk.sostor 2 return statFrom for 1, statTo for 2 and newStatus 2.
        /// </summary>
        public string GetSelectDataForQuestion(string mainSql, string targetDbName, string fromDbName)
        {
            return string.Format(
                    @"SELECT gh.EntityTypeName, gh.EntityKeys,
                            s1.rdesc as statFrom, s2.rdesc as statTo, 
                            tk.sostor as newStatus,
                            
                            k.orname, k.orseria, k.ornomer, k.gw_orug, k.dateot
                            
                            FROM `{2}`.{1} as k
                            INNER JOIN {0}
                            ON gh.EntityKeys = k.UidKxoor 
                            INNER JOIN `{3}`.{1} as tk on tk.UidKxoor = k.UidKxoor
                            LEFT OUTER JOIN `{2}`.mgo_slov as s1 on s1.nomsl = 7009 AND s1.valsl = k.sostor
                            LEFT OUTER JOIN `{2}`.mgo_slov as s2 on s2.nomsl = 7009 AND s2.valsl = tk.sostor
                            WHERE COALESCE(k.sostor,0) <> COALESCE(tk.sostor,0);",
                mainSql, "mgo_kxo_or", targetDbName, fromDbName);
        }

        public UpdateQuestionData GetInspectorQuestion(MySqlDataReader reader, string targetDbName)
        {
            var tableName = reader.GetNullableString("EntityTypeName");
            var entityKey = reader.GetNullableString("EntityKeys");
            var newStatus = reader.GetNullableString("newStatus");
            var statusFrom = reader.GetNullableString("statFrom");
            var statusTo = reader.GetNullableString("statTo");
            
            // The parts are joined with labels. A NULL part adds nothing, and the date text
            // follows the last value with no label or space.
            var orDescription = reader.GetNullableString("orname") + " Серия:" + reader.GetNullableString("orseria") + " Номер:" + reader.GetNullableString("ornomer")
                + " Г.В.:" + reader.GetNullableString("gw_orug") + DateTimeHelper.GetStringFromDate(reader.GetNullableDateTime("dateot"));
            
            // The UPDATE sets the target row's sostor to the source status. Both values are
            // escaped and quoted, and a NULL status or key becomes an empty string rather than
            // NULL. targetDbName has to be the one used to build the select, so the update reaches
            // the row whose status was shown as the old one.
            return new UpdateQuestionData()
            {
                TableName = tableName,
                SqlQuery = string.Format(@"UPDATE `{0}`.mgo_kxo_or as k 
                                    SET sostor = '{1}' WHERE k.UidKxoor='{2}';",
                    targetDbName, MySqlHelper.EscapeString(newStatus ?? string.Empty), MySqlHelper.EscapeString(entityKey ?? string.Empty)),
                EntityDescription = string.Format("Оружие {0}", orDescription),
                PropertyName = "Причина",
                PropertyChangedFrom = statusFrom,
                PropertyChangedTo = statusTo,
            };
        }

        /// <summary>
        /// The tmp side keeps tmp rows whose (UidKxoor, UidKxo) pair main lacks, and the main side
        /// keeps main rows whose pair tmp lacks. Both sides filter owners through the tmp
        /// database's mgo_kxo with UidUl = uidUl, so a main row qualifies only if its UidKxo exists
        /// there.
        /// </summary>
        public static List<string> GetUpdateUidKxoorScript(Guid uidUl, string tmpDbName, string mainDbName)
        {
            // Rows pair on UidKxo, code_gun, orseria, ornomer, gw_orug and sostor, with NULL taken
            // as 0. orname is also compared, but only when code_gun is below 3. Example: code_gun
            // 1 needs equal names and code_gun 5 does not. GROUP BY leaves one pair per tmp
            // combination.
            var selectSql = string.Format(@"
                SELECT tmp.UidKxoor as fromId, main.UidKxoor as toId from 
 
                (SELECT t1.* from `{1}`.`mgo_kxo_or` as t1
                INNER JOIN `{1}`.mgo_kxo AS oo ON t1.UidKxo = oo.UidKxo
                left join `{0}`.`mgo_kxo_or` as t2 on t1.UidKxoor = t2.UidKxoor AND t1.UidKxo = t2.UidKxo
                WHERE t2.UidKxoor IS NULL AND oo.UidUl = '{2}' ORDER BY t1.sostor) as tmp
 
                INNER JOIN 
 
                (SELECT t1.* from `{0}`.`mgo_kxo_or` as t1
                INNER JOIN `{1}`.mgo_kxo AS oo ON t1.UidKxo = oo.UidKxo
                left join `{1}`.`mgo_kxo_or` as t2 on t1.UidKxoor = t2.UidKxoor AND t1.UidKxo = t2.UidKxo
                WHERE t2.UidKxoor IS NULL AND oo.UidUl = '{2}' ORDER BY t1.sostor) as main
 
                ON main.UidKxo = tmp.UidKxo 
                AND coalesce(main.code_gun,0) = coalesce(tmp.code_gun ,0)
                AND (coalesce(main.code_gun,0) > 2 || (coalesce(main.code_gun,0) < 3 AND coalesce(main.orname,0) = coalesce(tmp.orname ,0)))
                AND coalesce(main.orseria,0) = coalesce(tmp.orseria,0)
                AND coalesce(main.ornomer,0) = coalesce(tmp.ornomer ,0)
                AND coalesce(main.gw_orug,0) = coalesce(tmp.gw_orug,0)
                AND coalesce(main.sostor,0) = coalesce(tmp.sostor,0)
                group by tmp.UidKxo ,tmp.code_gun 
                ,tmp.orname ,tmp.orseria
                ,tmp.ornomer ,tmp.gw_orug, tmp.sostor"
            , mainDbName, tmpDbName, uidUl);

            // tmpIds is a MySQL temporary table, visible only to the connection that created it,
            // so the split statements must run on one connection. It is dropped first so that a
            // table left by an earlier run in that session is replaced. It fixes the mapping while
            // mgo_dg, history and finally mgo_kxo_or are rewritten.
            return string.Format(@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                DROP TABLE IF EXISTS `{0}`.tmpIds; CREATE TEMPORARY TABLE `{0}`.tmpIds AS ({1});
                
                UPDATE IGNORE `{0}`.`mgo_dg` as k INNER JOIN `{0}`.tmpIds as s ON k.UidKxoor = s.fromId SET k.UidKxoor = s.toId;
                UPDATE IGNORE `{0}`.mgo_update_history as h INNER JOIN `{0}`.tmpIds as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{0}`.`mgo_kxo_or` as k INNER JOIN `{0}`.tmpIds as s ON k.UidKxoor = s.fromId SET k.UidKxoor = s.toId;

                COMMIT;
                SET foreign_key_checks = 1;
                "
                , tmpDbName, selectSql).Split(';').ToList();
        }

        /// <summary>
        /// {0} is the main database. Tmp rows whose UidKxoor main lacks are inserted there, with
        /// foreign key checks off.
        /// </summary>
        public static string GetAddNotFoundKxoOrScript(string tmpDbName, string mainDbName)
        {
            return string.Format(
                @"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{0}`.`mgo_kxo_or`
                SELECT t1.* from `{1}`.`mgo_kxo_or` as t1
                        left join `{0}`.`mgo_kxo_or` as t2 on t1.UidKxoor = t2.UidKxoor
                        WHERE t2.UidKxoor IS NULL;
                SET foreign_key_checks = 1;
            ", mainDbName, tmpDbName);
        }
    }
}
