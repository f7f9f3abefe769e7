/*
 * Generates MySQL text for rows in mgo_uch during the merge of a temporary database into a main
 * one. GetChangeMyIdSql lists the tables that store a UidUch for CommonOps.
 * GetSelectDataForQuestion and GetInspectorQuestion build and read a query of rows whose pr_status
 * differs, producing questions with a ready UPDATE. GetUpdateUidUchScript moves tmp rows onto
 * matching main ids, and GetAddNotFoundUchScript then copies the rows still missing from main.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using MySqlHelper = MySql.Data.MySqlClient.MySqlHelper;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoUch : ICanGenerateInspectorQuestion, ICanChangeMyId
    {
        public string GetChangeMyIdSql(string dbName)
        {
            var tables = new List<TableAndColumn>();
            tables.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));

            tables.Add(new TableAndColumn("mgo_address", "ParentUid"));
            tables.Add(new TableAndColumn("mgo_doc", "ParentUid"));
            tables.Add(new TableAndColumn("mgo_prim", "ParentUid"));

            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_uch", "UidUch", tables);
        }

        public string GetSelectDataForQuestion(string mainSql, string targetDbName, string fromDbName)
        {
            // mainSql must supply a source aliased gh. NULL and 0 count as the same status. Labels
            // come from dictionary group 7035 and are left joined, so statuses without a label
            // still appear.
            return $@"SELECT gh.EntityTypeName, gh.EntityKeys,
                            s1.rdesc as statFrom, s2.rdesc as statTo, 
                            tk.pr_status as newStatus,
                            
                            k.rname
                            
                            FROM `{targetDbName}`.mgo_uch as k
                            INNER JOIN {mainSql}
                            ON gh.EntityKeys = k.UidUch 
                            INNER JOIN `{fromDbName}`.mgo_uch as tk on tk.UidUch = k.UidUch
                            LEFT OUTER JOIN `{targetDbName}`.mgo_slov as s1 on s1.nomsl = 7035 AND s1.valsl = k.pr_status
                            LEFT OUTER JOIN `{targetDbName}`.mgo_slov as s2 on s2.nomsl = 7035 AND s2.valsl = tk.pr_status
                            WHERE COALESCE(k.pr_status,0) <> COALESCE(tk.pr_status,0);";
        }

        public Models.HistoryDataForInspector.UpdateQuestionData GetInspectorQuestion(MySqlDataReader reader, string targetDbName)
        {
            string type = reader.GetNullableString("EntityTypeName");
            string key = reader.GetNullableString("EntityKeys");

            string newStatus = reader.GetNullableString("newStatus");
            string oldStatusId = reader.GetNullableString("statFrom");
            string newStatusId = reader.GetNullableString("statTo");

            string rname = reader.GetNullableString("rname");

            // The description uses rname. Status and key are escaped, and nulls become empty
            // strings inside the statement.
            return new Models.HistoryDataForInspector.UpdateQuestionData
            {
                TableName = type,
                SqlQuery = $@"UPDATE `{targetDbName}`.mgo_uch as k 
                                    SET pr_status = '{MySqlHelper.EscapeString(newStatus ?? "")}' WHERE k.UidUch='{MySqlHelper.EscapeString(key ?? "")}';",
                EntityDescription = $"Учредитель {rname}",


                PropertyName = "Статус",
                PropertyChangedFrom = oldStatusId,
                PropertyChangedTo = newStatusId
            };
        }

        //Id меняется локально
        public static string GetUpdateUidUchScript(Guid uidUl, string tmpDbName, string mainDbName)
        {
            // Pairs rows of one organisation present only in tmp with those present only in main,
            // matched by rname and pr_status with NULL treated as 0. GROUP BY keeps one row per
            // tmp name and status, so duplicates with the same name and status share one pair.
            var sql = $@"
                SELECT tmp.UidUch as fromId, main.UidUch as toId from 
 
                (SELECT t1.* from `{tmpDbName}`.`mgo_uch` as t1
                left join `{mainDbName}`.`mgo_uch` as t2 on t1.UidUch = t2.UidUch AND t1.UidUl = t2.UidUl
                WHERE t2.UidUch IS NULL AND t1.UidUl = '{uidUl}' ORDER BY t1.pr_status) as tmp
 
                INNER JOIN 
 
                (SELECT t1.* from `{mainDbName}`.`mgo_uch` as t1
                left join `{tmpDbName}`.`mgo_uch` as t2 on t1.UidUch = t2.UidUch AND t1.UidUl = t2.UidUl
                WHERE t2.UidUch IS NULL AND t1.UidUl = '{uidUl}' ORDER BY t1.pr_status) as main
 
                ON coalesce(main.rname,0) = coalesce(tmp.rname,0) 
                AND coalesce(main.pr_status,0) = coalesce(tmp.pr_status,0)
                group by tmp.rname, tmp.pr_status";



            // The pair query is inlined into each UPDATE and re-evaluated against current data.
            // mgo_uch is rewritten last because once its ids equal main ids, those rows are no
            // longer tmp-only and the query would return no pairs for later statements. Foreign
            // key checks are off meanwhile, and UPDATE IGNORE skips rows that would break a unique
            // key.
            return $@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                UPDATE IGNORE `{tmpDbName}`.`mgo_address` as k INNER JOIN ({sql}) as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_doc` as k INNER JOIN ({sql}) as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_prim` as k INNER JOIN ({sql}) as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.mgo_update_history as h INNER JOIN ({sql}) as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{tmpDbName}`.`mgo_uch` as k INNER JOIN ({sql}) as s ON k.UidUch = s.fromId SET k.UidUch = s.toId;
                

                COMMIT;
                SET foreign_key_checks = 1;
                ";
        }

        /// <summary>
        /// Copies each tmp row whose UidUch is absent from main; SELECT t1.* needs identical column
        /// order in both tables.
        /// </summary>
        public static string GetAddNotFoundUchScript(string tmpDbName, string mainDbName)
        {
            return $@"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{mainDbName}`.`mgo_uch`
                SELECT t1.* from `{tmpDbName}`.`mgo_uch` as t1
                        left join `{mainDbName}`.`mgo_uch` as t2 on t1.UidUch = t2.UidUch
                        WHERE t2.UidUch IS NULL;
                SET foreign_key_checks = 1;
            ";
        }
    }
}
