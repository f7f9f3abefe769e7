/*
 * Generates MySQL scripts that reconcile address rows in the imported (tmp) database with the main
 * database. GetSimilarRecordsSelect pairs tmp addresses with main addresses.
 * GetUpdateUidAddrScript then gives the paired tmp rows their main ids. GetAddNotFoundAddrScript
 * copies any tmp rows still unknown to main by id. GetChangeMyIdSql hands the key column and its
 * history reference to the shared CommonOps generator.
 */
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.HistoryDataForInspector;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoAddress: ICanChangeMyId
    {
        /// <summary>
        /// Registers mgo_address.UidAddr with CommonOps, with mgo_update_history.EntityKeys as the
        /// only other column holding that id.
        /// </summary>
        public string GetChangeMyIdSql(string dbName)
        {

            List<TableAndColumn> additionalTables = new List<TableAndColumn>();

            additionalTables.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));
            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_address", "UidAddr", additionalTables);
        }

        /// <summary>
        /// Returns the statements split on ';' so the caller can run them one at a time. The last
        /// element holds only the whitespace after the final ';'. History rows are rewritten before
        /// mgo_address itself, and foreign_key_checks stays off meanwhile.
        /// </summary>
        public static List<string> GetUpdateUidAddrScript(Guid uidUl, string tmpDbName, string mainDbName, Guid uidUvd)
        {
            var joinOnOnlyUidUlCondition = GetSimilarRecordsSelect(uidUl, tmpDbName, mainDbName, uidUvd);

            // The UPDATEs below join `tmpIds` on fromId/toId, so this fragment has to leave that
            // table filled from the pairing select.
            var makeTmpIds = CommonOps.MakeTmpIdsFromClientsSearch(tmpDbName, joinOnOnlyUidUlCondition);

            return
            $@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                {makeTmpIds}

                UPDATE IGNORE `{tmpDbName}`.mgo_update_history as h INNER JOIN `{tmpDbName}`.tmpIds as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{tmpDbName}`.`mgo_address` as k INNER JOIN `{tmpDbName}`.tmpIds as s ON  k.UidAddr = s.fromId SET k.UidAddr = s.toId;

                COMMIT;
                SET foreign_key_checks = 1;
                "
                .Split(';').ToList();
        }

        /// <summary>
        /// Pairs tmp.UidAddr (fromId) with main.UidAddr (toId) on equal ParentUid, tip and dateot.
        /// The plain '=' means a NULL in any of these never pairs. ParentUid must already agree, so
        /// addresses under a remapped kxo or ohrobj pair only after that parent's script has
        /// rewritten mgo_address.ParentUid. The NOT IN subqueries and the last two conditions
        /// narrow both sides with SqlGenerator fragments built for uidUl and uidUvd.
        /// </summary>
        public static string GetSimilarRecordsSelect(Guid uidUl, string tmpDbName, string mainDbName, Guid uidUvd)
        {
            string clientDocAddrPrim_main_Where = SqlGenerator.GetWhereForAllUlAddrDocPrim("tmp", uidUl, tmpDbName, uidUvd.ToString());
            string clientDocAddrPrim_tmp_Where = SqlGenerator.GetWhereForAllUlAddrDocPrim("d1", uidUl, tmpDbName,uidUvd.ToString());

            string clientDocAddrPrim_main_main_Where = SqlGenerator.GetWhereForAllUlAddrDocPrim("main", uidUl, mainDbName, uidUvd.ToString());
            string clientDocAddrPrim_main_tmp_Where = SqlGenerator.GetWhereForAllUlAddrDocPrim("d2", uidUl, mainDbName, uidUvd.ToString());

            return
            $@"
                SELECT tmp.UidAddr as fromId, main.UidAddr as toId from 
                
                `{mainDbName}`.mgo_address as main JOIN `{tmpDbName}`.mgo_address as tmp
                
                ON main.ParentUid = tmp.ParentUid 
                AND main.tip = tmp.tip 
                AND main.dateot = tmp.dateot

                WHERE main.UidAddr NOT IN (SELECT UidAddr FROM `{tmpDbName}`.mgo_address as d1 WHERE {clientDocAddrPrim_tmp_Where}) 
                AND tmp.UidAddr NOT IN (SELECT UidAddr FROM `{mainDbName}`.mgo_address as d2 WHERE {clientDocAddrPrim_main_tmp_Where})
                AND ({clientDocAddrPrim_main_Where})
                AND ({clientDocAddrPrim_main_main_Where})
                "
                ;
        }

        /// <summary>
        /// Anti-join insert that copies each tmp address whose UidAddr is absent from main. INSERT
        /// IGNORE skips rows that would hit a duplicate key instead of aborting. SELECT t1.* needs
        /// both tables to share a column layout. Addresses already remapped carry a main id and are
        /// excluded.
        /// </summary>
        public static string GetAddNotFoundAddrScript(string tmpDbName, string mainDbName)
        {
            return $@"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{mainDbName}`.`mgo_address`
                SELECT t1.* from `{tmpDbName}`.`mgo_address` as t1
                        left join `{mainDbName}`.`mgo_address` as t2 on t1.UidAddr = t2.UidAddr
                        WHERE t2.UidAddr IS NULL;
                SET foreign_key_checks = 1;
            ";
        }
    }
}
