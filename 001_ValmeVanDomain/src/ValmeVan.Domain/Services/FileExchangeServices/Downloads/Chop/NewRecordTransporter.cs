/*
 * Copies rows that exist in the fromDb database but not in toDb, table by table. It runs each
 * generator's insert-missing script in a fixed order: clients and related records first, then
 * documents and the document detail tables. Each script is sent as its own command, and this
 * method opens no transaction around them, so a failure part-way leaves the earlier tables already
 * copied.
 */
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class NewRecordsTransporter
    {
        public void TransferNewRecords (string fromDb, string toDb)
        {
            // The generators take the source first and the destination second. For MgoDg, MgoDh
            // and MgoDk, rows are matched by uid and inserted with INSERT IGNORE while foreign key
            // checks are off.
            DatabaseHelper.ExecuteNonQueryCommand(MgoKli.GetAddNotFoundClientsScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoUch.GetAddNotFoundUchScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoKxo.GetAddNotFoundKxoScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoOhrObj.GetAddNotFoundOhrobjScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoAddress.GetAddNotFoundAddrScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoServices.GetAddNotFoundServicesScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoPrim.GetAddNotFoundPrimScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoOhrObjOr.GetAddNotFoundOhrobjOrScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoKxoOr.GetAddNotFoundKxoOrScript(fromDb, toDb));
            var sw = System.Diagnostics.Stopwatch.StartNew();
            DatabaseHelper.ExecuteNonQueryCommand(MgoDoc.GetAddNotFoundDocScript(fromDb, toDb));


            sw.Stop();

            DatabaseHelper.ExecuteNonQueryCommand(MgoDocRekv.GetAddNotFoundRowsScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoPo.GetAddNotFoundRowsScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoPlataDoc.GetAddNotFoundDocScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoDd.GetAddNotFoundDdScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoDg.GetAddNotFoundDgScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoDh.GetAddNotFoundDhScript(fromDb, toDb));
            DatabaseHelper.ExecuteNonQueryCommand(MgoDk.GetAddNotFoundDkScript(fromDb, toDb));

        }
    }
}
