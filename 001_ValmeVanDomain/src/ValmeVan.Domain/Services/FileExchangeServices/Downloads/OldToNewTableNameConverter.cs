using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads
{
    /// <summary>
    /// Имена таблиц в истории обмена: новые имена различают владельца записи ("mgo_address_kli", "mgo_doc_ul"),
    /// в базе это одна таблица ("mgo_address", "mgo_doc")
    /// </summary>
    public static class OldToNewTableNameConverter
    {
        private static readonly string[] SharedTables =
        {
            "mgo_address", "mgo_doc", "mgo_dd", "mgo_dg", "mgo_dh", "mgo_dk", "mgo_docrekv", "mgo_po", "mgo_plata_doc", "mgo_lic_or"
        };

        private static readonly string[] Owners = { "ul", "uvd", "kli", "ohrobj", "uch", "kxo" };

        public static string ConvertNewTableToOld(string tableName)
        {
            foreach (var table in SharedTables)
            {
                if (Owners.Any(o => tableName == table + "_" + o))
                    return table;
            }
            return tableName;
        }

        /// <summary>
        /// Имена с владельцами для имени таблицы из истории добавлений ЛРР ("mgo_address" - "mgo_address_ul", "mgo_address_kli", ...)
        /// </summary>
        public static IEnumerable<string> ConvertOldTableToNew(string tableName)
        {
            return SharedTables.Contains(tableName) ? Owners.Select(o => tableName + "_" + o) : new[] { tableName };
        }
    }
}
