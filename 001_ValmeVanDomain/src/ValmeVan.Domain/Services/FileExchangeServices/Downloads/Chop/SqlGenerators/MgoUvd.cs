/*
 * Generates MySQL text for mgo_uvd records. GetUpdateUidUvdScript moves one record to a new id and
 * repoints its workers, document sets, documents, addresses, notes and history keys.
 * GetDeleteUvdChildrenScript removes everything attached to an id, including rows that depend on
 * its documents. Both take an optional database name used as a backquoted prefix.
 */
using System;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoUvd
    {
        public static string GetUpdateUidUvdScript(Guid oldGuid, Guid newGuid, string dbName, Guid uidUlFrom)
        {
            var dbName2 = string.IsNullOrWhiteSpace(dbName) ? "" : '`' + dbName + "`.";

            return $@"
                SET foreign_key_checks = 0;

                START TRANSACTION;
                UPDATE IGNORE {dbName2}mgo_uvd SET UidUvd='{newGuid}' WHERE UidUvd ='{oldGuid}';
                UPDATE IGNORE {dbName2}mgo_ul SET UidUvd='{newGuid}' WHERE UidUl ='{uidUlFrom}';
                
                UPDATE IGNORE {dbName2}mgo_workers SET UidUvd='{newGuid}' WHERE UidUvd ='{oldGuid}';
                UPDATE IGNORE {dbName2}mgo_docset SET UidUvd='{newGuid}' WHERE UidUvd ='{oldGuid}';

                UPDATE IGNORE {dbName2}mgo_doc SET ParentUid='{newGuid}' WHERE ParentUid ='{oldGuid}';
                UPDATE IGNORE {dbName2}mgo_address SET ParentUid='{newGuid}' WHERE ParentUid ='{oldGuid}';
                UPDATE IGNORE {dbName2}mgo_prim SET ParentUid='{newGuid}' WHERE ParentUid ='{oldGuid}';
                
                UPDATE IGNORE {dbName2}mgo_update_history SET EntityKeys = REPLACE(EntityKeys, '{oldGuid}', '{newGuid}') WHERE EntityKeys LIKE '%{oldGuid}%';

                COMMIT;
                SET foreign_key_checks = 1;
                ";
        }

        public static string GetDeleteUvdChildrenScript(Guid newGuid, string dbName = "")
        {
            var dbName2 = string.IsNullOrWhiteSpace(dbName) ? "" : '`' + dbName + "`.";

            // Rows in mgo_dd, mgo_dh, mgo_dk, mgo_dg, mgo_docrekv, mgo_plata_doc and mgo_po are
            // found by joining mgo_doc, so they must be deleted before mgo_doc is. mgo_dd is
            // cleared twice, once through list_uidoc and once through uidoc. This script does not
            // switch off foreign key checks.
            var sql = $@"
                START TRANSACTION;
                
                DELETE FROM {dbName2}mgo_workers WHERE UidUvd='{newGuid}';
                DELETE FROM {dbName2}mgo_docset WHERE UidUvd='{newGuid}';

                DELETE {dbName2}t FROM {dbName2}mgo_dd as t
                JOIN {dbName2}mgo_doc as d on t.list_uidoc = d.uidoc
                where d.ParentUid = '{newGuid}';

                DELETE {dbName2}t FROM {dbName2}mgo_dd as t
                JOIN {dbName2}mgo_doc as d on t.uidoc = d.uidoc
                where d.ParentUid = '{newGuid}';

                DELETE {dbName2}t FROM {dbName2}mgo_dh as t
                JOIN {dbName2}mgo_doc as d on t.uidoc = d.uidoc
                where d.ParentUid = '{newGuid}';

                DELETE {dbName2}t FROM {dbName2}mgo_dk as t
                JOIN {dbName2}mgo_doc as d on t.uidoc = d.uidoc
                where d.ParentUid = '{newGuid}';

                DELETE {dbName2}t FROM {dbName2}mgo_dg as t
                JOIN {dbName2}mgo_doc as d on t.uidoc = d.uidoc
                where d.ParentUid = '{newGuid}';

                DELETE {dbName2}t FROM {dbName2}mgo_docrekv as t
                JOIN {dbName2}mgo_doc as d on t.uidoc = d.uidoc
                where d.ParentUid = '{newGuid}';

                DELETE {dbName2}t FROM {dbName2}mgo_plata_doc as t
                JOIN {dbName2}mgo_doc as d on t.uidoc = d.uidoc
                where d.ParentUid = '{newGuid}';

                DELETE {dbName2}t FROM {dbName2}mgo_po as t
                JOIN {dbName2}mgo_doc as d on t.uidoc = d.uidoc
                where d.ParentUid = '{newGuid}';

                DELETE FROM {dbName2}mgo_doc WHERE ParentUid='{newGuid}';
                DELETE FROM {dbName2}mgo_address WHERE ParentUid='{newGuid}';
                DELETE FROM {dbName2}mgo_prim WHERE ParentUid='{newGuid}';

                COMMIT;
                ";

            return sql;
        }
    }
}
