/*
 * Generates MySQL scripts for the mgo_dk table. They give its uid values fresh UUIDs together with
 * mgo_update_history.EntityKeys, re-key temporary-database rows to the uid of a matching
 * main-database row, and insert rows missing from the destination by uid. Rows match when they
 * share the same uidoc and the same UidKli. The re-keying script is returned as a list of
 * statements rather than one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Repository;
using System.Linq.Expressions;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;


namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoDk : ICanChangeMyId
    {
        public string GetChangeMyIdSql(string dbName)
        {
            var r = new List<TableAndColumn>();
            r.Add(new TableAndColumn ("mgo_update_history", "EntityKeys"));

            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_dk", "uid", r);
        }

        public static List<string> GetUpdateuidScript(
            Guid uidUl, string tmpDbName, string mainDbName, Guid uidUvd)
        {
            var tmpdoc = SqlGenerator.GetSelectForAllUlAddrDocPrim(uidUl, "mgo_doc", "doc", tmpDbName, uidUvd.ToString());
            var maindoc = SqlGenerator.GetSelectForAllUlAddrDocPrim(uidUl, "mgo_doc", "doc", mainDbName, uidUvd.ToString());

            // Only rows whose uid and uidoc pair is absent from the other database take part.
            // Nulls are coalesced to 0, so two null keys match, and grouping leaves one row per
            // uidoc and UidKli. Example: tmp uid T1 and main uid M1, both on uidoc D with UidKli
            // C, give fromId T1 and toId M1.
            var joinDkoJoinOnlyNotFoundinTmdDb = String.Format(@"
                SELECT tmp.uid as fromId, main.uid as toId from 
 
                (SELECT t1.* from `{1}`.`mgo_dk` as t1
                INNER JOIN {2} ON doc.uidoc = t1.uidoc
                left join `{0}`.`mgo_dk` as t2 on t1.uid = t2.uid AND t1.uidoc = t2.uidoc
                WHERE t2.uid IS NULL) as tmp
 
                INNER JOIN 
 
                (SELECT t1.* from `{0}`.`mgo_dk` as t1
                INNER JOIN {3} ON doc.uidoc = t1.uidoc
                left join `{1}`.`mgo_dk` as t2 on t1.uid = t2.uid AND t1.uidoc = t2.uidoc
                WHERE t2.uid IS NULL) as main
 
                ON coalesce(main.uidoc,0) = coalesce(tmp.uidoc ,0)
                AND coalesce(main.UidKli ,0) = coalesce(tmp.UidKli,0)
                group by tmp.uidoc, tmp.UidKli"
                    , mainDbName, tmpDbName, tmpdoc, maindoc);

            // The match is stored once in the temporary tmpIds table, so both updates read the
            // same mapping whatever their order. Split(';') gives one string per statement, with
            // DROP and CREATE apart, plus a whitespace-only last element; tmpIds exists only on
            // the connection that created it.
            return String.Format(@"
                SET foreign_key_checks = 0;
                START TRANSACTION;
            
                DROP TABLE IF EXISTS `{0}`.tmpIds; CREATE TEMPORARY TABLE `{0}`.tmpIds AS ({1});

                UPDATE IGNORE `{0}`.mgo_update_history as h INNER JOIN `{0}`.tmpIds as s ON h.EntityKeys = s.fromId SET EntityKeys = REPLACE(EntityKeys, s.fromId, s.toId);
                UPDATE IGNORE `{0}`.`mgo_dk` as k INNER JOIN `{0}`.tmpIds as s ON k.uid = s.fromId SET k.uid = s.toId;

                COMMIT;
                SET foreign_key_checks = 1;
                ", tmpDbName, joinDkoJoinOnlyNotFoundinTmdDb).Split(';').ToList();
        }

        public static string GetAddNotFoundDkScript(string tmpDbName, string mainDbName)
        {
            // tmpDbName is the source and mainDbName the destination. With foreign key checks off,
            // rows can be inserted before their parents, and INSERT IGNORE skips key clashes.
            return String.Format(@"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{0}`.`mgo_dk`
                SELECT t1.* from `{1}`.`mgo_dk` as t1
                        left join `{0}`.`mgo_dk` as t2 on t1.uid = t2.uid
                        WHERE t2.uid IS NULL;
                SET foreign_key_checks = 1;
            ", mainDbName, tmpDbName);
        }

    }
}
