using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.FileExchangeServices.Uploads
{
    /// <summary>
    /// Тексты запросов выборки данных предприятия (ЮЛ) и ЛРР для выгрузки и сравнения баз
    /// </summary>
    public static class SqlGenerator
    {
        private static string Db(string dbName)
        {
            return string.IsNullOrEmpty(dbName) ? "" : "`" + dbName.Replace("`", "``") + "`.";
        }

        private static string Quote(string value)
        {
            return "'" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(value ?? "") + "'";
        }

        /// <summary>
        /// Условие на псевдоним alias таблицы адресов, документов или примечаний: запись принадлежит предприятию,
        /// его сотрудникам, охраняемым объектам, учредителям, КХО, а если указан uidUvd - и самому ЛРР
        /// </summary>
        public static string GetWhereForAllUlAddrDocPrim(string alias, Guid uidUl, string dbName = null, string uidUvd = null)
        {
            string db = Db(dbName);
            string ul = Quote(uidUl.ToString());
            var conditions = new List<string>
            {
                string.Format("{0}.ParentUid = {1}", alias, ul),
                string.Format("{0}.ParentUid IN (SELECT UidKli FROM {1}mgo_kli WHERE UidUl = {2})", alias, db, ul),
                string.Format("{0}.ParentUid IN (SELECT UidOhrobj FROM {1}mgo_ohrobj WHERE UidUl = {2})", alias, db, ul),
                string.Format("{0}.ParentUid IN (SELECT UidUch FROM {1}mgo_uch WHERE UidUl = {2})", alias, db, ul),
                string.Format("{0}.ParentUid IN (SELECT UidKxo FROM {1}mgo_kxo WHERE UidUl = {2})", alias, db, ul)
            };
            if (!string.IsNullOrEmpty(uidUvd) && uidUvd != Guid.Empty.ToString())
            {
                conditions.Add(string.Format("{0}.ParentUid = {1}", alias, Quote(uidUvd)));
            }
            return "(" + string.Join(" OR ", conditions) + ")";
        }

        /// <summary>
        /// Подзапрос "(SELECT ...) AS alias" по таблице адресов, документов или примечаний предприятия
        /// </summary>
        public static string GetSelectForAllUlAddrDocPrim(Guid uidUl, string table, string alias, string dbName = null, string uidUvd = null)
        {
            return string.Format("(SELECT t.* FROM {0}`{1}` AS t WHERE {2}) AS {3}",
                Db(dbName), table, GetWhereForAllUlAddrDocPrim("t", uidUl, dbName, uidUvd), alias);
        }

        /// <summary>
        /// Таблица подчинённых документа записей (mgo_dd, mgo_dg, mgo_dh, mgo_dk, mgo_po, mgo_docrekv, mgo_plata_doc)
        /// документов предприятия: текст после FROM
        /// </summary>
        public static string GetSelectAllForUlSubdocs(Guid uidUl, string table)
        {
            return string.Format("`{0}` AS s WHERE s.uidoc IN (SELECT d.uidoc FROM mgo_doc AS d WHERE {1})",
                table, GetWhereForAllUlAddrDocPrim("d", uidUl));
        }

        /// <summary>
        /// Условие на псевдоним alias: запись принадлежит ЛРР, его предприятиям и их сотрудникам, объектам, учредителям, КХО
        /// </summary>
        private static string GetWhereForAllUvdAddrDocPrim(string alias, Guid uidUvd)
        {
            string uvd = Quote(uidUvd.ToString());
            string ulOfUvd = "SELECT UidUl FROM mgo_ul WHERE UidUvd = " + uvd;
            var conditions = new List<string>
            {
                string.Format("{0}.ParentUid = {1}", alias, uvd),
                string.Format("{0}.ParentUid IN ({1})", alias, ulOfUvd),
                string.Format("{0}.ParentUid IN (SELECT UidKli FROM mgo_kli WHERE UidUl IN ({1}))", alias, ulOfUvd),
                string.Format("{0}.ParentUid IN (SELECT UidOhrobj FROM mgo_ohrobj WHERE UidUl IN ({1}))", alias, ulOfUvd),
                string.Format("{0}.ParentUid IN (SELECT UidUch FROM mgo_uch WHERE UidUl IN ({1}))", alias, ulOfUvd),
                string.Format("{0}.ParentUid IN (SELECT UidKxo FROM mgo_kxo WHERE UidUl IN ({1}))", alias, ulOfUvd)
            };
            return "(" + string.Join(" OR ", conditions) + ")";
        }

        /// <summary>
        /// Подзапрос "(SELECT ...) AS uni" по таблице адресов, документов или примечаний ЛРР: текст после FROM
        /// </summary>
        public static string GetSelectForAllUvdAddrDocPrim(Guid uidUvd, string table)
        {
            return string.Format("(SELECT t.* FROM `{0}` AS t WHERE {1}) AS uni", table, GetWhereForAllUvdAddrDocPrim("t", uidUvd));
        }

        /// <summary>
        /// Подчинённые документа записи документов ЛРР: текст после FROM
        /// </summary>
        public static string GetSelectAllForUvdSubdocs(Guid uidUvd, string table)
        {
            return string.Format("`{0}` AS s WHERE s.uidoc IN (SELECT d.uidoc FROM mgo_doc AS d WHERE {1})",
                table, GetWhereForAllUvdAddrDocPrim("d", uidUvd));
        }

        /// <summary>
        /// Условие соединения двух копий таблицы по ключевым колонкам ("uidoc,param")
        /// </summary>
        public static string GenerateJoinClauseBasedOnColumns(string keyColumns, string srcAlias, string destAlias)
        {
            return string.Join(" AND ", SplitKeys(keyColumns)
                .Select(c => string.Format("{0}.`{2}` = {1}.`{2}`", srcAlias, destAlias, c.Replace("`", "``"))));
        }

        /// <summary>
        /// Условие на значения ключа записи ("uidoc,param" = "...,...")
        /// </summary>
        public static string GenerateWhereClauseBasedOnKeys(string keyColumns, string keys, string alias)
        {
            var columns = SplitKeys(keyColumns);
            var values = (keys ?? "").Split(',');
            return string.Join(" AND ", columns
                .Select((c, i) => string.Format("{0}.`{1}` = {2}", alias, c.Replace("`", "``"), Quote(i < values.Length ? values[i] : ""))));
        }

        private static List<string> SplitKeys(string keyColumns)
        {
            return (keyColumns ?? "").Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToList();
        }
    }
}
