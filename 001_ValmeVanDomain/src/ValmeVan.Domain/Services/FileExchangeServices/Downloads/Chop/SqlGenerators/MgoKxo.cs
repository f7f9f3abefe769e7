/*
 * Builds MySQL for kxo rows exchanged between a tmp database and a main one. The update script
 * pairs tmp and main kxo records of one UidUl by name, pr_kxo and status. It moves every child
 * reference (address, doc, prim, kxo_or, history) to the main id before rewriting mgo_kxo.
 * GetSelectDataForQuestion and GetInspectorQuestion form a pair: the first lists kxo rows whose
 * pr_status differs between databases, and the second turns each row into a question carrying the
 * UPDATE that applies the incoming status.
 */
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.HistoryDataForInspector;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoKxo : ICanGenerateInspectorQuestion, ICanChangeMyId
    {
        /// <summary>
        /// Lists the same tables and columns that GetUpdateUidKxoScript rewrites for a kxo id, so
        /// both paths touch one set of references.
        /// </summary>
        public string GetChangeMyIdSql(string dbName)
        {

            List<TableAndColumn> additionalTables = new List<TableAndColumn>();

            additionalTables.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));
            additionalTables.Add(new TableAndColumn("mgo_address", "ParentUid"));
            additionalTables.Add(new TableAndColumn("mgo_doc", "ParentUid"));
            additionalTables.Add(new TableAndColumn("mgo_prim", "ParentUid"));
            additionalTables.Add(new TableAndColumn("mgo_kxo_or", "UidKxo"));



            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_kxo", "UidKxo", additionalTables);
        }

        /// <summary>
        /// mainSql must end with a derived table aliased gh that exposes EntityTypeName and
        /// EntityKeys. COALESCE(…,0) on both sides means a NULL status and a 0 status count as
        /// equal and produce no row. The mgo_slov joins only supply display text, and they are
        /// outer joins so a missing entry gives NULL instead of dropping the row.
        /// </summary>
        public string GetSelectDataForQuestion(string mainSql, string targetDbName, string fromDbName)
        {
            return $@"SELECT gh.EntityTypeName, gh.EntityKeys,
                            s1.rdesc as statFrom, s2.rdesc as statTo, 
                            tk.pr_status as newStatus,
                            
                            k.kxo_name, k.pr_kxo
                            
                            FROM `{targetDbName}`.{"mgo_kxo"} as k
                            INNER JOIN {mainSql}
                            ON gh.EntityKeys = k.UidKxo 
                            INNER JOIN `{fromDbName}`.{"mgo_kxo"} as tk on tk.UidKxo = k.UidKxo
                            LEFT OUTER JOIN `{targetDbName}`.mgo_slov as s1 on s1.nomsl = 7035 AND s1.valsl = k.pr_status
                            LEFT OUTER JOIN `{targetDbName}`.mgo_slov as s2 on s2.nomsl = 7035 AND s2.valsl = tk.pr_status
                            WHERE COALESCE(k.pr_status, 0) <> COALESCE(tk.pr_status, 0);";

        }

        /// <summary>
        /// Reads the columns by the aliases of GetSelectDataForQuestion. The generated SqlQuery
        /// copies the source status into the target row. Both literals go through EscapeLiteral,
        /// and a null value becomes an empty literal '' in the statement. PropertyChangedFrom/To
        /// carry the dictionary text, not the raw status codes.
        /// </summary>
        public UpdateQuestionData GetInspectorQuestion(MySql.Data.MySqlClient.MySqlDataReader reader, string targetDbName)
        {
            string tableName = reader.GetNullableString("EntityTypeName");
            string entityKeys = reader.GetNullableString("EntityKeys");
            string newStatus = reader.GetNullableString("newStatus");
            string statF = reader.GetNullableString("statFrom");
            string statT = reader.GetNullableString("statTo");



            string desc = $"Место хранения оружия (СС): " + reader.GetNullableString("kxo_name");

            return new UpdateQuestionData()
            {
                TableName = tableName,
                SqlQuery = $@"UPDATE `{targetDbName}`.mgo_kxo as k 
                                    SET pr_status = '{EscapeLiteral(newStatus)}' WHERE k.UidKxo='{EscapeLiteral(entityKeys)}';",
                EntityDescription = $@"{desc}",
                PropertyName = "Статус",
                PropertyChangedFrom = statF,
                PropertyChangedTo = statT
            };
        }

        /// <summary>
        /// Escapes quotes and backslashes for a single-quoted MySQL literal with
        /// MySqlHelper.EscapeString. Null passes through as null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Both sides keep only kxo rows of uidUl whose id is missing on the other side. They are
        /// paired when kxo_name, pr_kxo and pr_status agree after mapping NULL to 0. For example,
        /// tmp A and main B, both with NULL name, pr_kxo 1 and status 2, give the pair A→B.
        /// </summary>
        public static string GetUpdateUidKxoScript(Guid uidUl, string tmpDbName, string mainDbName)
        {
            var joinOnOnlyUidUlCondition = $@"
                SELECT tmp.UidKxo as fromId, main.UidKxo as toId from 
 
                (SELECT t1.* from `{tmpDbName}`.`mgo_kxo` as t1
                left join `{mainDbName}`.`mgo_kxo` as t2 on t1.UidKxo = t2.UidKxo AND t1.UidUl = t2.UidUl
                WHERE t2.UidKxo IS NULL AND t1.UidUl = '{uidUl}' ORDER BY t1.pr_status) as tmp
 
                INNER JOIN 
 
                (SELECT t1.* from `{mainDbName}`.`mgo_kxo` as t1
                left join `{tmpDbName}`.`mgo_kxo` as t2 on t1.UidKxo = t2.UidKxo AND t1.UidUl = t2.UidUl
                WHERE t2.UidKxo IS NULL AND t1.UidUl = '{uidUl}' ORDER BY t1.pr_status) as main
 
 
                ON coalesce(main.kxo_name,0) = coalesce(tmp.kxo_name ,0)
                AND coalesce(main.pr_kxo,0) = coalesce(tmp.pr_kxo ,0)
                AND coalesce(main.pr_status,0) = coalesce(tmp.pr_status,0)
                group by tmp.kxo_name, tmp.pr_kxo, tmp.pr_status";

            // The pairing select is inlined and evaluated again in every UPDATE, which is why
            // mgo_kxo comes last. Rewriting it earlier would make the tmp id exist in main, so the
            // following statements would find no pairs. UPDATE IGNORE skips rows that would
            // collide on a unique key.
            return $@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                UPDATE IGNORE `{tmpDbName}`.`mgo_address` as k INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_doc` as k INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_prim` as k INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_kxo_or` as k INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON k.UidKxo = s.fromId SET k.UidKxo = s.toId;
                UPDATE IGNORE `{tmpDbName}`.mgo_update_history as h INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{tmpDbName}`.`mgo_kxo` as k INNER JOIN ({joinOnOnlyUidUlCondition}) as s ON k.UidKxo = s.fromId SET k.UidKxo = s.toId;
                

                COMMIT;
                SET foreign_key_checks = 1;
                ";
        }

        /// <summary>
        /// Run after the update script, so remapped kxo rows already carry main ids and the
        /// anti-join leaves them out. INSERT IGNORE skips duplicates, and t1.* assumes identical
        /// column layouts.
        /// </summary>
        public static string GetAddNotFoundKxoScript(string tmpDbName, string mainDbName)
        {
            return $@"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{mainDbName}`.`mgo_kxo`
                SELECT t1.* from `{tmpDbName}`.`mgo_kxo` as t1
                        left join `{mainDbName}`.`mgo_kxo` as t2 on t1.UidKxo = t2.UidKxo
                        WHERE t2.UidKxo IS NULL;
                SET foreign_key_checks = 1;
            ";
        }
    }
}
