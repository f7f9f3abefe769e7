/*
 * Generates MySQL text for organisation records in mgo_ul. GetChangeMyIdSql lists the tables and
 * columns that store an organisation id; mgo_update_history appears twice because both UidUl and
 * EntityKeys can hold it. GetUpdateUidUlScript replaces one organisation id with another across
 * those tables in one transaction.
 */
using System;
using System.Collections.Generic;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoUl : ICanChangeMyId
    {
        public string GetChangeMyIdSql(string dbName)
        {
            var tables = new List<TableAndColumn>();
            tables.Add(new TableAndColumn("mgo_update_history", "EntityKeys"));

            tables.Add(new TableAndColumn("mgo_kli", "UidUl"));
            tables.Add(new TableAndColumn("mgo_uch", "UidUl"));
            tables.Add(new TableAndColumn("mgo_kxo", "UidUl"));
            tables.Add(new TableAndColumn("mgo_ohrobj", "UidUl"));

            tables.Add(new TableAndColumn("mgo_doc", "ParentUid"));
            tables.Add(new TableAndColumn("mgo_address", "ParentUid"));
            tables.Add(new TableAndColumn("mgo_prim", "ParentUid"));

            tables.Add(new TableAndColumn("mgo_add_history", "UidUl"));
            tables.Add(new TableAndColumn("mgo_update_history", "UidUl"));

            return CommonOps.GetChangeMyIdCommonSql(dbName, "mgo_ul", "UidUl", tables);
        }

        public static string GetUpdateUidUlScript(Guid oldGuid, Guid newGuid, string dbName = "")
        {
            // An empty or whitespace name leaves tables unqualified, so they resolve in the
            // connection's current database; otherwise db becomes `db`. as a prefix.
            var dbName2 = string.IsNullOrWhiteSpace(dbName) ? "" : '`' + dbName + "`.";

            // Guids are written in their default hyphenated form. Foreign key checks are off so
            // parent and children can change in any order, and UPDATE IGNORE skips rows that would
            // break a unique key. EntityKeys is matched with LIKE and REPLACE because the id can
            // be part of a longer key.
            return $@"
                SET foreign_key_checks = 0;

                START TRANSACTION;
                UPDATE IGNORE {dbName2}mgo_ul SET UidUl='{newGuid}' WHERE UidUl ='{oldGuid}';
                UPDATE IGNORE {dbName2}mgo_kli SET UidUl='{newGuid}' WHERE UidUl ='{oldGuid}';
                UPDATE IGNORE {dbName2}mgo_uch SET UidUl='{newGuid}' WHERE UidUl ='{oldGuid}';
                UPDATE IGNORE {dbName2}mgo_kxo SET UidUl='{newGuid}' WHERE UidUl ='{oldGuid}';
                UPDATE IGNORE {dbName2}mgo_ohrobj SET UidUl='{newGuid}' WHERE UidUl ='{oldGuid}';
                UPDATE IGNORE {dbName2}mgo_doc SET ParentUid='{newGuid}' WHERE ParentUid ='{oldGuid}';
                UPDATE IGNORE {dbName2}mgo_address SET ParentUid='{newGuid}' WHERE ParentUid ='{oldGuid}';
                UPDATE IGNORE {dbName2}mgo_prim SET ParentUid='{newGuid}' WHERE ParentUid ='{oldGuid}';

                UPDATE IGNORE {dbName2}mgo_update_history SET UidUl='{newGuid}' WHERE UidUl ='{oldGuid}';

                UPDATE IGNORE {dbName2}mgo_update_history SET EntityKeys = REPLACE(EntityKeys, '{oldGuid}', '{newGuid}') WHERE EntityKeys LIKE '%{oldGuid}%';

                COMMIT;
                SET foreign_key_checks = 1;
                ";
        }
    }
}
