/*
 * Copies the listed tables from one MySQL database to another in a single script. Foreign key
 * checks are switched off, and the per-table statements from CommonOps are wrapped in one
 * transaction. The whole text is then sent through DatabaseHelper in one call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class DataTransfer
    {
        public void TransferDbToAnotherDb(string fromDb, string toDb, List<string> tables, bool withReplace)
        {
            // An empty list returns before any SQL is built or sent, so no transaction is opened.
            if(tables.Count == 0)
                return;

            var sb = new StringBuilder();

            // With foreign_key_checks off, tables can be filled in list order even when a child
            // table comes before its parent.
            sb.AppendLine(
                "\r\n                SET foreign_key_checks = 0;\r\n                START TRANSACTION;"
            );


            foreach (var table in tables)
            {
                string transferScript = CommonOps.GetTransferTableScript(fromDb, toDb, table, withReplace);
                sb.AppendLine(transferScript);
            }

            sb.AppendLine(
                "\r\n                COMMIT;               \r\n                SET foreign_key_checks = 1;"
            );

            var script = sb.ToString();

            if (!String.IsNullOrWhiteSpace(script))
                DatabaseHelper.ExecuteNonQueryCommand(script);
        }
    }
}
