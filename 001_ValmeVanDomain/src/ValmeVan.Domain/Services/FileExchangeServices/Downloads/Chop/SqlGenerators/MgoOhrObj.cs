/*
 * Builds MySQL for protected-object rows (mgo_ohrobj) moving from a tmp database into the main
 * one. The update script pairs tmp and main objects of one UidUl by name, dateot and full address,
 * and stores the pairs once in tmpIds. It then repoints addresses, docs, notes, services,
 * ohrobj_or, dh and history to the main id, and rewrites mgo_ohrobj last. The question methods
 * report status differences between the two databases and produce the UPDATE that adopts the
 * incoming status.
 */
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.HistoryDataForInspector;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoOhrObj : ICanGenerateInspectorQuestion, ICanChangeMyId
    {
        /// <summary>
        /// Registers the same set of referencing columns that GetUpdateUidOhrobjScript rewrites.
        /// The key column is named UidOhrobj here and UidOhrObj in some child tables.
        /// </summary>
        public string GetChangeMyIdSql(string dbName)
        {

            List<TableAndColumn> additionalTables = new List<TableAndColumn>();

            additionalTables.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));
            additionalTables.Add(new TableAndColumn("mgo_address", "ParentUid"));
            additionalTables.Add(new TableAndColumn("mgo_doc", "ParentUid"));
            additionalTables.Add(new TableAndColumn("mgo_prim", "ParentUid"));
            additionalTables.Add(new TableAndColumn("mgo_services", "UidOhrObj"));
            additionalTables.Add(new TableAndColumn("mgo_ohrobj_or", "UidOhrObj"));
            additionalTables.Add(new TableAndColumn("mgo_dh", "UidOhrobj"));


            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_ohrobj", "UidOhrobj", additionalTables);
        }

        /// <summary>
        /// mainSql has to supply a derived table aliased gh with EntityTypeName and EntityKeys.
        /// Only objects whose pr_status differs are returned, with NULL treated as 0. An object
        /// with several mgo_address rows yields one result row per address, because the address
        /// join is on ParentUid.
        /// </summary>
        public string GetSelectDataForQuestion(string mainSql, string targetDbName, string fromDbName)
        {
            return $@"SELECT gh.EntityTypeName, gh.EntityKeys, 
                            s1.rdesc as statFrom, s2.rdesc as statTo, 
                            tk.pr_status as newStatus,
                            
                            k.nameobj, k.dateot, a.addr_full, too.namekrat
                            
                            FROM `{targetDbName}`.{"mgo_ohrobj"} as k
                            INNER JOIN {mainSql}
                            ON gh.EntityKeys = k.UidOhrobj 
                            INNER JOIN `{fromDbName}`.{"mgo_ohrobj"} as tk on tk.UidOhrobj = k.UidOhrobj
                            LEFT OUTER JOIN `{targetDbName}`.mgo_slov as s1 on s1.nomsl = 7035 AND s1.valsl = k.pr_status
                            LEFT OUTER JOIN `{targetDbName}`.mgo_slov as s2 on s2.nomsl = 7035 AND s2.valsl = tk.pr_status
                            LEFT OUTER JOIN `{targetDbName}`.mgo_address as a ON k.UidOhrobj = a.ParentUid 
                            LEFT OUTER JOIN `{targetDbName}`.mgo_tip_oh as too ON k.na_cd_tip_oh = too.icode 
                            WHERE COALESCE(k.pr_status,0) <> COALESCE(tk.pr_status,0);";

        }

        /// <summary>
        /// Composes the description from name, type, address and dateot. A missing value shows as
        /// empty text where GetNullableString returns null. The status value and key are escaped
        /// before being placed in the quoted literals of SqlQuery.
        /// </summary>
        public UpdateQuestionData GetInspectorQuestion(MySql.Data.MySqlClient.MySqlDataReader reader, string targetDbName)
        {
            string tableName = reader.GetNullableString("EntityTypeName");
            string entityKeys = reader.GetNullableString("EntityKeys");
            string newStatus = reader.GetNullableString("newStatus");
            string statF = reader.GetNullableString("statFrom");
            string statT = reader.GetNullableString("statTo");



            string desc = $"{(reader.GetNullableString("nameobj"))} Тип:{reader.GetNullableString("namekrat")} Адрес:{(reader.GetNullableString("addr_full"))} Дата постановки на охрану:{DateTimeHelper.GetStringFromDate(reader.GetNullableDateTime("dateot"))}";

            return new UpdateQuestionData()
            {
                TableName = tableName,
                SqlQuery = $@"UPDATE `{targetDbName}`.mgo_ohrobj as k 
                                    SET pr_status = '{EscapeLiteral(newStatus)}' WHERE k.UidOhrobj='{EscapeLiteral(entityKeys)}';",
                EntityDescription = $@"Охр. объект {desc}",
                PropertyName = "Статус",
                PropertyChangedFrom = statF,
                PropertyChangedTo = statT
            };
        }

        /// <summary>
        /// Escapes a value for a single-quoted MySQL literal, and passes null through unchanged.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Returns the script split on ';' for one-by-one execution, and the last element is only
        /// whitespace. tmpIds is a TEMPORARY table, which MySQL keeps visible only to the session
        /// that made it. All list elements must therefore run on the same connection.
        /// </summary>
        public static List<string> GetUpdateUidOhrobjScript(Guid uidUl, string tmpDbName, string mainDbName)
        {
            // Each side keeps objects of uidUl missing by id on the other side, extended with
            // addr_full via a left join. Pairs need equal nameobj, dateot and addr_full, with NULL
            // mapped to 0. Two objects without an address can still pair. group by collapses
            // duplicates to one pair per name/date/address combination.
            var joinOnOnlyUidUlCondition = $@"
                SELECT tmp.UidOhrobj as fromId, main.UidOhrobj as toId from 
 
                (SELECT t1.*, a.addr_full from `{tmpDbName}`.`mgo_ohrobj` as t1
                left join `{mainDbName}`.`mgo_ohrobj` as t2 on t1.UidOhrobj = t2.UidOhrobj AND t1.UidUl = t2.UidUl
                left join `{tmpDbName}`.mgo_address as a on t1.UidOhrobj = a.ParentUid
                WHERE  t2.UidOhrobj IS NULL AND t1.UidUl = '{uidUl}' ORDER BY t1.pr_status) as tmp
 
                INNER JOIN 
 
                (SELECT t1.*, a.addr_full from `{mainDbName}`.`mgo_ohrobj` as t1
                left join `{tmpDbName}`.`mgo_ohrobj` as t2 on t1.UidOhrobj = t2.UidOhrobj AND t1.UidUl = t2.UidUl
                left join `{mainDbName}`.mgo_address as a on t1.UidOhrobj = a.ParentUid
                WHERE t1.UidUl = '{uidUl}' AND t2.UidOhrobj IS NULL order by t1.pr_status) as main

             ON coalesce(main.nameobj,0) = coalesce(tmp.nameobj ,0)
             AND coalesce(main.dateot,0) = coalesce(tmp.dateot,0) 
             AND coalesce(main.addr_full,0) = coalesce(tmp.addr_full,0)
             group by tmp.nameobj, tmp.dateot, tmp.addr_full";

            // The pairs are materialised once into tmpIds, so every UPDATE sees the same mapping
            // even after mgo_ohrobj ids change. Child tables are still rewritten before the parent
            // row.
            return $@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                DROP TABLE IF EXISTS `{tmpDbName}`.tmpIds; CREATE TEMPORARY TABLE `{tmpDbName}`.tmpIds AS ({joinOnOnlyUidUlCondition});

                UPDATE IGNORE `{tmpDbName}`.`mgo_address` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_doc` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_prim` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_services` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.UidOhrObj = s.fromId SET k.UidOhrObj = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_ohrobj_or` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.UidOhrObj = s.fromId SET k.UidOhrObj = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_dh` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.UidOhrobj = s.fromId SET k.UidOhrobj = s.toId;
                UPDATE IGNORE `{tmpDbName}`.mgo_update_history as h INNER JOIN `{tmpDbName}`.tmpIds as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{tmpDbName}`.`mgo_ohrobj` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.UidOhrobj = s.fromId SET k.UidOhrobj = s.toId;
                

                COMMIT;
                SET foreign_key_checks = 1;
                ".Split(';').ToList();
        }

        /// <summary>
        /// Copies tmp objects whose UidOhrobj is still unknown in main. INSERT IGNORE skips
        /// duplicate-key rows, and SELECT t1.* requires matching column order.
        /// </summary>
        public static string GetAddNotFoundOhrobjScript(string tmpDbName, string mainDbName)
        {
            return $@"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{mainDbName}`.`mgo_ohrobj`
                SELECT t1.* from `{tmpDbName}`.`mgo_ohrobj` as t1
                        left join `{mainDbName}`.`mgo_ohrobj` as t2 on t1.UidOhrobj = t2.UidOhrobj
                        WHERE t2.UidOhrobj IS NULL;
                SET foreign_key_checks = 1;
            ";
        }
    }
}
