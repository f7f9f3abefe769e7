/*
 * Generates MySQL text for employee rows in mgo_kli when data from a temporary database is merged
 * into a main one. GetChangeMyIdSql names the tables and columns that store an employee id and
 * hands them to CommonOps. GetSelectDataForQuestion builds a query of records whose pr_status
 * differs between two databases, and GetInspectorQuestion turns each row of it into a question
 * carrying the UPDATE that applies the new status. GetUpdateUidKliScript rewrites tmp ids to those
 * of matching main rows, and has to run before GetAddNotFoundClientsScript, which copies rows
 * whose id is still absent from main.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using MySqlHelper = MySql.Data.MySqlClient.MySqlHelper;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoKli: ICanGenerateInspectorQuestion, ICanChangeMyId
    {
        /// <summary>
        /// ParentUid and EntityKeys columns can hold ids of several entity kinds, while the other
        /// columns hold employee ids. mgo_ul is listed twice because two of its columns point at an
        /// employee.
        /// </summary>
        public string GetChangeMyIdSql(string dbName)
        {
            var tables = new List<TableAndColumn>();
            tables.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));

            tables.Add(new TableAndColumn("mgo_address", "ParentUid"));
            tables.Add(new TableAndColumn("mgo_doc", "ParentUid"));
            tables.Add(new TableAndColumn("mgo_prim", "ParentUid"));

            tables.Add(new TableAndColumn("mgo_dk", "UidKli"));
            tables.Add(new TableAndColumn("mgo_kxo", "UidKli"));
            tables.Add(new TableAndColumn("mgo_ohrobj", "UidKli"));
            tables.Add(new TableAndColumn("mgo_ul", "NachUidKli"));
            tables.Add(new TableAndColumn("mgo_ul", "VoorUidKli"));

            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_kli", "UidKli", tables);
        }

        public string GetSelectDataForQuestion(string mainSql, string targetDbName, string fromDbName)
        {
            // mainSql is placed right after INNER JOIN and must yield a source aliased gh with
            // EntityTypeName and EntityKeys. COALESCE makes NULL equal to 0, so NULL against 0
            // gives no row while NULL against 1 does. Dictionary group 7035 in mgo_slov supplies
            // status labels, and the LEFT JOINs keep rows whose status has no label.
            return $@"SELECT gh.EntityTypeName, gh.EntityKeys,
                            s1.rdesc as statFrom, s2.rdesc as statTo, 
                            tk.pr_status as newStatus,
                            
                            k.f, k.i, k.o, k.birthday 
                            
                            FROM `{targetDbName}`.mgo_kli as k
                            INNER JOIN {mainSql}
                            ON gh.EntityKeys = k.UidKli 
                            INNER JOIN `{fromDbName}`.mgo_kli as tk on tk.UidKli = k.UidKli
                            LEFT OUTER JOIN `{targetDbName}`.mgo_slov as s1 on s1.nomsl = 7035 AND s1.valsl = k.pr_status
                            LEFT OUTER JOIN `{targetDbName}`.mgo_slov as s2 on s2.nomsl = 7035 AND s2.valsl = tk.pr_status
                            WHERE COALESCE(k.pr_status, 0) <> COALESCE(tk.pr_status, 0);";
        }

        public Models.HistoryDataForInspector.UpdateQuestionData GetInspectorQuestion(MySqlDataReader reader, string targetDbName)
        {
            // Column names must match the aliases produced by GetSelectDataForQuestion.
            string type = reader.GetNullableString("EntityTypeName");
            string key = reader.GetNullableString("EntityKeys");

            string newStatus = reader.GetNullableString("newStatus");
            string oldStatusId = reader.GetNullableString("statFrom");
            string newStatusId = reader.GetNullableString("statTo");

            string fio = reader.GetNullableString("f") + " " + reader.GetNullableString("i") + " " + reader.GetNullableString("o") + " "
                         + reader.GetNullableDateTime("birthday").GetStringFromDate();

            // Status and key are escaped before being quoted into the statement, and a null
            // becomes an empty string. PropertyChangedFrom and PropertyChangedTo hold dictionary
            // labels, while the statement writes the raw status taken from the source database.
            return new Models.HistoryDataForInspector.UpdateQuestionData
            {
                TableName = type,
                SqlQuery = $@"UPDATE `{targetDbName}`.mgo_kli as k 
                                    SET pr_status = '{MySqlHelper.EscapeString(newStatus ?? "")}' WHERE k.UidKli='{MySqlHelper.EscapeString(key ?? "")}';",
                EntityDescription = $"Сотрудник {fio}",


                PropertyName = "Статус",
                PropertyChangedFrom = oldStatusId,
                PropertyChangedTo = newStatusId
            };
        }

        //Id меняется локально
        public static List<string> GetUpdateUidKliScript(Guid uidUl, string tmpDbName, string mainDbName)
        {
            // Pairs employees of one organisation that exist only in tmp with those that exist
            // only in main, meaning no row with the same UidKli and UidUl on the other side.
            // Matching is on surname, names, birthday and dateot, and COALESCE to 0 lets NULL
            // match NULL. Each pair gives fromId from tmp and toId from main; a tmp row matching
            // two main rows yields two pairs.
            var sql = $@"
                SELECT tmp.UidKli as fromId, main.UidKli as toId from 
 
                (SELECT t1.* from `{tmpDbName}`.`mgo_kli` as t1
                left join `{mainDbName}`.`mgo_kli` as t2 on t1.UidKli = t2.UidKli AND t1.UidUl = t2.UidUl
                WHERE t2.UidKli IS NULL AND t1.UidUl = '{uidUl}' ORDER BY t1.pr_status) as tmp
 
                INNER JOIN 
 
                (SELECT t1.* from `{mainDbName}`.`mgo_kli` as t1
                left join `{tmpDbName}`.`mgo_kli` as t2 on t1.UidKli = t2.UidKli AND t1.UidUl = t2.UidUl
                WHERE t2.UidKli IS NULL AND t1.UidUl = '{uidUl}' ORDER BY t1.pr_status) as main 
 
                ON coalesce(main.f,0) = coalesce(tmp.f ,0)
                AND coalesce(main.i,0) = coalesce(tmp.i ,0)
                AND coalesce(main.o,0) = coalesce(tmp.o ,0)
                AND coalesce(main.birthday,0) = coalesce(tmp.birthday,0)
                AND coalesce(main.dateot,0) = coalesce(tmp.dateot,0)
                ";

            // The returned text goes before the updates and must fill the tmpIds table in
            // tmpDbName that every update joins on.
            var insertIds = CommonOps.MakeTmpIdsFromClientsSearch(tmpDbName, sql);

            // Foreign key checks are off so children can point at ids that mgo_kli does not hold
            // yet, and mgo_kli itself is rewritten last. UPDATE IGNORE skips rows that would break
            // a unique key, and history rows are matched only when EntityKeys equals fromId. The
            // text is split on ';' into separate statements, the last of which is only whitespace.
            return $@"
                SET foreign_key_checks = 0;
                START TRANSACTION;
            
                {insertIds}

                UPDATE IGNORE `{tmpDbName}`.`mgo_address` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_doc` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.`mgo_prim` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.ParentUid = s.fromId SET k.ParentUid = s.toId;
                UPDATE IGNORE `{tmpDbName}`.mgo_dk as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.UidKli = s.fromId SET k.UidKli = s.toId;
                UPDATE IGNORE `{tmpDbName}`.mgo_kxo as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.UidKli = s.fromId SET k.UidKli = s.toId;
                UPDATE IGNORE `{tmpDbName}`.mgo_ohrobj as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.UidKli = s.fromId SET k.UidKli = s.toId;
                UPDATE IGNORE `{tmpDbName}`.mgo_ul as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.NachUidKli = s.fromId SET k.NachUidKli = s.toId;
                UPDATE IGNORE `{tmpDbName}`.mgo_ul as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.VoorUidKli = s.fromId SET k.VoorUidKli = s.toId;
                UPDATE IGNORE `{tmpDbName}`.mgo_update_history as h INNER JOIN `{tmpDbName}`.tmpIds as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{tmpDbName}`.`mgo_kli` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON k.UidKli = s.fromId SET k.UidKli = s.toId;

                COMMIT;
                SET foreign_key_checks = 1;
                ".Split(';').ToList();
        }

        /// <summary>
        /// Copies each tmp employee whose UidKli is absent from main. SELECT t1.* relies on both
        /// tables having the same columns in the same order, and INSERT IGNORE skips rows rejected
        /// by a key.
        /// </summary>
        public static string GetAddNotFoundClientsScript(string tmpDbName, string mainDbName)
        {
            return $@"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{mainDbName}`.`mgo_kli`
                SELECT t1.* from `{tmpDbName}`.`mgo_kli` as t1
                        left join `{mainDbName}`.`mgo_kli` as t2 on t1.UidKli = t2.UidKli
                        WHERE t2.UidKli IS NULL;
                SET foreign_key_checks = 1;
            ";
        }
    }
}
