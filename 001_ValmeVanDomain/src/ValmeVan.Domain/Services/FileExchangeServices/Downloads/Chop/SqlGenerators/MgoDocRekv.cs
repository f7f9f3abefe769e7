/*
 * Builds the MySQL statement that copies mgo_docrekv rows from a temporary database into the main
 * one.
 */
using System.Linq;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.HistoryData;
using ValmeVan.Domain.Models.HistoryDataForInspector;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class MgoDocRekv
    {
        /// <summary>
        /// A row is copied when main has no row with the same (uidoc, param) pair, so a document's
        /// attributes are added one param at a time. {0} is the main database, and foreign key
        /// checks are off during the insert.
        /// </summary>
        public static string GetAddNotFoundRowsScript(string tmpDbName, string mainDbName)
        {
            return string.Format(
                @"
                SET foreign_key_checks = 0;
                INSERT IGNORE INTO `{0}`.`mgo_docrekv`
                SELECT t1.* from `{1}`.`mgo_docrekv` as t1
                        left join `{0}`.`mgo_docrekv` as t2 on t1.uidoc = t2.uidoc and t1.param = t2.param
                        WHERE t2.uidoc IS NULL;
                SET foreign_key_checks = 1;
            ", mainDbName, tmpDbName);
        }
    }
}
