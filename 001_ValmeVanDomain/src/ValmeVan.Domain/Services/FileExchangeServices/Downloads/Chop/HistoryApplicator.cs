/*
 * Merges field-level changes recorded in mgo_update_history from one database into another.
 * ApplyHistoryChanges reads source history rows newer than a cut-off that have no newer matching
 * entry in the target's history. Each becomes a one-column UPDATE that copies the value by key,
 * and these run in batches of 100 with foreign key checks off on the writing connection. Outside
 * Chop some status fields are skipped. GetHistoryForInspector builds questions from exactly those
 * fields using the same history query.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.HistoryDataForInspector;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class HistoryApplicator
    {
        public void ApplyHistoryChanges(string fromDbName, string interestedTables, string fromDbHistoryDateTime, string targetDbName, bool weAreInChop, string targetDbHistoryDateTime)
        {
            // Two connections are needed because the reader stays open on cnSelect while batches
            // are written through destCn.
            using (var cnSelect = DatabaseHelper.GetMySqlConnection(""))
            using (var destCn = DatabaseHelper.GetMySqlConnection(""))
            {
                cnSelect.Open();
                destCn.Open();
                BoostCommandsOnCn(destCn);
                List<string> sqlCommands = new List<string>();
                // Column lists are fetched once per table and cached. A history entry whose column
                // is missing from the target is skipped instead of failing.
                Dictionary<string, List<string>> dictTableColumns = new Dictionary<string, List<string>>();
                MySqlCommand cm = new MySqlCommand(
                    GetUpdateHistorySelect(fromDbName, interestedTables, fromDbHistoryDateTime, targetDbName, targetDbHistoryDateTime), cnSelect);
                MySqlDataReader reader = cm.ExecuteReader();
                while (reader.Read())
                {
                    string entityName = reader.GetString("EntityTypeName");
                    string keys = reader.GetString("EntityKeys");
                    string keyCols = reader.GetString("EntityKeyColumns");
                    string fieldName = reader.GetString("PropertyName");

                    if (!dictTableColumns.ContainsKey(entityName))
                    {
                        dictTableColumns[entityName] = DatabaseHelper.GetTableFields(entityName, targetDbName);
                    }
                    // When not in Chop, pr_status of mgo_kli, mgo_ohrobj, mgo_uch and mgo_kxo, and
                    // sostor of mgo_kxo_or, are not overwritten. These are the changes
                    // GetHistoryForInspector turns into questions.
                    bool skipUpdate = weAreInChop ? false : ((entityName == "mgo_kli" && fieldName == "pr_status") || (entityName == "mgo_ohrobj" && fieldName == "pr_status") ||
                        (entityName == "mgo_uch" && fieldName == "pr_status") || (entityName == "mgo_kxo" && fieldName == "pr_status") || (entityName == "mgo_kxo_or" && fieldName == "sostor"));

                    if (dictTableColumns[entityName].Contains(fieldName) && !skipUpdate)
                    {
                        // The target column is set from the source row joined on the key columns.
                        // The WHERE clause limits the update to the single row named by
                        // EntityKeys.
                        string sqlText = string.Format(@"UPDATE `{0}`.{2} AS dest
                    INNER JOIN `{1}`.{2} AS src ON {3}
                    SET dest.{4} = src.{4}
                    WHERE
                    {5};", targetDbName, fromDbName, entityName, SqlGenerator.GenerateJoinClauseBasedOnColumns(keyCols, "src", "dest"), fieldName, SqlGenerator.GenerateWhereClauseBasedOnKeys(keyCols, keys, "dest"));
                        sqlCommands.Add(sqlText);
                    }
                    // Runs after every row and flushes once 100 statements have piled up. The call
                    // after the loop uses size 0 to send the rest. Example: 250 updates run as
                    // 100, 100, then 50.
                    ExecuteSqlPacket(sqlCommands, 100, destCn);
                }
                reader.Close();

                ExecuteSqlPacket(sqlCommands, 0, destCn);
                SlowDownCommandsOnCn(destCn);
            }
        }

        /// <summary>
        /// Placeholder {0} is the source database (alias tmp) and {4} the target (alias main). A
        /// source entry is kept only if the target has no entry with the same keys and property at
        /// or after the target cut-off. Rows come in TM order, so later changes are applied after
        /// earlier ones.
        /// </summary>
        private string GetUpdateHistorySelect(string fromDbName, string interestedTables, string fromDbHistoryDateTime,
            string targetDbName, string targetDbHistoryDateTime)
        {
            return string.Format(@"
                    SELECT tmp.EntityTypeName, tmp.EntityKeys, tmp.EntityKeyColumns, tmp.PropertyName 
                    FROM `{0}`.mgo_update_history as tmp
                    LEFT JOIN `{4}`.mgo_update_history as main 
                    ON tmp.EntityKeys = main.EntityKeys AND tmp.PropertyName = main.PropertyName AND main.TM >= '{3}' 
                    WHERE main.UId IS NULL AND tmp.EntityTypeName IN ({1}) AND tmp.TM >= '{2}'
                    ORDER BY tmp.TM", fromDbName, interestedTables, fromDbHistoryDateTime, targetDbHistoryDateTime, targetDbName);
        }

        public List<UpdateQuestionData> GetHistoryForInspector(string fromDbName, string targetDbName, string interestedTables, string fromDbHistoryDateTime,
            string targetDbHistoryDateTime)
        {
            var prototypeStr = GetUpdateHistorySelect(fromDbName, interestedTables, fromDbHistoryDateTime,
                targetDbName, targetDbHistoryDateTime);

            var list = new List<UpdateQuestionData>();
            using (var cnSelect = DatabaseHelper.GetMySqlConnection(""))
            {
                cnSelect.Open();

                // Grouping by property and keys gives one question per changed field of each row,
                // even if it changed several times.
                string getUpdateHistorySelect = $@"(SELECT * FROM  ({prototypeStr}) as h
                            WHERE h.EntityTypeName IN (
                                    'mgo_kli',
                                    'mgo_ohrobj',
                                    'mgo_uch',
                                    'mgo_kxo',
                                    'mgo_kxo_or')
                            AND h.PropertyName IN (
                                    'pr_status', 'sostor') 
                            GROUP BY h.PropertyName, h.EntityKeys) as gh";
                var listGens = new List<ICanGenerateInspectorQuestion> { new MgoKli(), new MgoOhrObj(), new MgoUch(), new MgoKxo(), new MgoKxoOr() };

                foreach (var gen in listGens)
                {
                    MySqlCommand cm = new MySqlCommand(gen.GetSelectDataForQuestion(getUpdateHistorySelect, targetDbName, fromDbName), cnSelect);
                    MySqlDataReader reader = cm.ExecuteReader();
                    while (reader.Read())
                    {
                        var question = gen.GetInspectorQuestion(reader, targetDbName);
                        list.Add(question);
                    }
                    reader.Close();
                }
            }
            return list;
        }

        private void BoostCommandsOnCn(MySqlConnection cn)
        {
            var boostCmd = new MySqlCommand("SET FOREIGN_KEY_CHECKS = 0;", cn);
            boostCmd.ExecuteNonQuery();
        }

        private void SlowDownCommandsOnCn(MySqlConnection cn)
        {
            var boostCmd = new MySqlCommand("SET FOREIGN_KEY_CHECKS = 1;", cn);
            boostCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// A packetSize of 0 flushes any non-empty list. An empty list never sends a command.
        /// </summary>
        private void ExecuteSqlPacket(List<string> sqlCommands, int packetSize, MySqlConnection destCn)
        {
            if (sqlCommands.Any())
            {
                if (sqlCommands.Count >= packetSize || packetSize == 0)
                {
                    ExecutePacket(sqlCommands, destCn);
                    sqlCommands.Clear();
                }
            }
        }

        public void ExecutePacket(List<string> packetOfSql, MySqlConnection cn)
        {
            var sw = Stopwatch.StartNew();
            // The statements are joined into one multi-statement command, so the whole batch runs
            // in a single round trip.
            var cm = new MySqlCommand(string.Join(Environment.NewLine, packetOfSql), cn);
            cm.ExecuteNonQuery();
            sw.Stop();
        }
    }
}
