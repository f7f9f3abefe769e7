/*
 * Builds MySQL script text that merges mgo_ohrobj_or rows from a temporary database into a main
 * one. GetUpdateUidOhrorScript rewrites tmp UidOhror values, and history keys equal to them, to
 * the ids of matching main rows inside the tmp database. GetAddNotFoundOhrobjOrScript then copies
 * the tmp rows main lacks. Running the remap first means paired rows already carry a main id and
 * are skipped by the copy.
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
    public class MgoOhrObjOr : ICanChangeMyId
    {
        /// <summary>
        /// Only the history keys are listed as holding UidOhror values.
        /// </summary>
        public string GetChangeMyIdSql(string dbName)
        {
            var columns = new List<TableAndColumn>();

            columns.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));

            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_ohrobj_or", "UidOhror", columns);
        }

        public static List<string> GetUpdateUidOhrorScript(Guid uidUl, string tmpDbName, string mainDbName)
        {
            // Each side keeps rows whose (UidOhror, UidOhrobj) pair is absent on the other side
            // and whose object, looked up in the tmp database's mgo_ohrobj, has UidUl = uidUl.
            // Rows pair on UidOhrobj and code_gun alone, with NULL taken as 0 and one pair per
            // group. Example: tmp R1 and main R2 under object O, both with code_gun 3, give R1 ->
            // R2.
            var selectSql = string.Format(@"
                SELECT tmp.UidOhror as fromId, main.UidOhror as toId from 
 
                (SELECT t1.* from `{1}`.`mgo_ohrobj_or` as t1
                INNER JOIN `{1}`.mgo_ohrobj AS oo ON t1.UidOhrobj = oo.UidOhrobj
                left join `{0}`.`mgo_ohrobj_or` as t2 on t1.UidOhror = t2.UidOhror AND t1.UidOhrobj = t2.UidOhrobj
                WHERE t2.UidOhror IS NULL AND oo.UidUl = '{2}') as tmp
 
                INNER JOIN 
 
                (SELECT t1.* from `{0}`.`mgo_ohrobj_or` as t1
                INNER JOIN `{1}`.mgo_ohrobj AS oo ON t1.UidOhrobj = oo.UidOhrobj
                left join `{1}`.`mgo_ohrobj_or` as t2 on t1.UidOhror = t2.UidOhror AND t1.UidOhrobj = t2.UidOhrobj
                WHERE t2.UidOhror IS NULL AND oo.UidUl = '{2}') as main
 
                ON coalesce(main.UidOhrobj,0) = coalesce(tmp.UidOhrobj ,0)
                AND coalesce(main.code_gun,0) = coalesce(tmp.code_gun,0)
                group by tmp.UidOhrobj, tmp.code_gun"
            , mainDbName, tmpDbName, uidUl);

            // The mapping is stored in the temporary tmpIds table first, so history and then the
            // key column are rewritten from the same pairs. The split statements must share one
            // connection.
            return string.Format(@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                DROP TABLE IF EXISTS `{0}`.tmpIds; CREATE TEMPORARY TABLE `{0}`.tmpIds AS ({1});
                
                UPDATE IGNORE `{0}`.mgo_update_history as h INNER JOIN `{0}`.tmpIds as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{0}`.`mgo_ohrobj_or` as k INNER JOIN `{0}`.tmpIds as s ON k.UidOhror = s.fromId SET k.UidOhror = s.toId;

                COMMIT;
                SET foreign_key_checks = 1;
                "
                , tmpDbName, selectSql).Split(';').ToList();
        }

        /// <summary>
        /// {0} is the main database. Tmp rows whose UidOhror main lacks are copied with foreign key
        /// checks off.
        /// </summary>
        public static string GetAddNotFoundOhrobjOrScript(string tmpDbName, string mainDbName)
        {
            return string.Format(
                @"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{0}`.`mgo_ohrobj_or`
                SELECT t1.* from `{1}`.`mgo_ohrobj_or` as t1
                        left join `{0}`.`mgo_ohrobj_or` as t2 on t1.UidOhror = t2.UidOhror
                        WHERE t2.UidOhror IS NULL;
                SET foreign_key_checks = 1;
            ", mainDbName, tmpDbName);
        }
    }
}
