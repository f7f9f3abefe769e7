/*
 * Rewrites identifiers in dbToModify so that its rows line up with dbNotModify and with the target
 * UVD and UL identifiers. It runs a fixed sequence of generated SQL scripts, one per table group,
 * each sent through DatabaseHelper in its own call. The UVD record, workers, document sets and the
 * organisation come first. Tables keyed by the target organisation follow: clients, sections,
 * objects, addresses, services, notes, weapons, documents and the payment and mgo_dd/dg/dh/dk
 * tables. logAction gets a progress line before each step.
 */
using System;
using System.Diagnostics;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class DatabaseEqualizer
    {
        /// <summary>
        /// The From/To guid pairs are the old and new identifiers for UVD and UL. Each step is a
        /// separate call, so an exception in any step ends the method and the later steps do not
        /// run.
        /// </summary>
        public void EqualizeDatabase(Guid uidUvdFrom,  Guid uidUvdTo,  Guid uidUlFrom,  Guid uidUlTo, 
                                        string dbToModify, string dbNotModify, bool weAreInChop, Action<string> logAction, bool mustUpdateUvd = true)
        {
            var sw = Stopwatch.StartNew();

            logAction.Invoke("Уравнивание шаг 1");
            // mustUpdateUvd defaults to true. Passing false leaves the UVD identifier unchanged
            // and starts at step 2.
            if(mustUpdateUvd)
                DatabaseHelper.ExecuteNonQueryCommand(MgoUvd.GetUpdateUidUvdScript(uidUvdFrom, uidUvdTo, dbToModify, uidUlFrom));
            logAction.Invoke("Уравнивание шаг 2");
            // Children of the target UVD are deleted only when weAreInChop is false.
            if(!weAreInChop)
                DatabaseHelper.ExecuteNonQueryCommand(MgoUvd.GetDeleteUvdChildrenScript(uidUvdTo, dbToModify));
            logAction.Invoke("Уравнивание шаг 3");
            // Steps 3 and 4 are keyed by uidUvdTo, the value step 1 moves UVD rows to. They also
            // read dbNotModify as the second database.
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoWorkers.GetUpdateUidScript(uidUvdTo, dbToModify, dbNotModify)
            );


            logAction.Invoke("Уравнивание шаг 4");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoDocset.GetUpdateUidDocsetScript(uidUvdTo, dbToModify, dbNotModify)
            );

            logAction.Invoke("Уравнивание шаг 5");
            // Step 5 moves the organisation from uidUlFrom to uidUlTo. Every later step receives
            // only uidUlTo, so they come after it.
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoUl.GetUpdateUidUlScript(uidUlFrom, uidUlTo, dbToModify)
            );

            logAction.Invoke("Уравнивание шаг 6");

            var sw1 = Stopwatch.StartNew();
            // This call also hands logAction to DatabaseHelper, as do steps 9, 10, 13, 14, 15 and
            // 22. The other steps pass only the script.
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoKli.GetUpdateUidKliScript(uidUlTo, dbToModify, dbNotModify), null, null, logAction
            );
            sw1.Stop();

            logAction.Invoke("Уравнивание шаг 7");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoUch.GetUpdateUidUchScript(uidUlTo, dbToModify, dbNotModify)
            );

            logAction.Invoke("Уравнивание шаг 8");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoKxo.GetUpdateUidKxoScript(uidUlTo, dbToModify, dbNotModify)
            );


            logAction.Invoke("Уравнивание шаг 9 - Охраняемые объекты");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoOhrObj.GetUpdateUidOhrobjScript(uidUlTo, dbToModify, dbNotModify), null, null, logAction
            );


            logAction.Invoke("Уравнивание шаг 10 - Адреса");
            var sw2 = Stopwatch.StartNew();
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoAddress.GetUpdateUidAddrScript(uidUlTo, dbToModify, dbNotModify, uidUvdTo), null, null, logAction
            );
            sw2.Stop();

            logAction.Invoke("Уравнивание шаг 11 - Услуги");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoServices.GetUpdateUidServScript(uidUlTo, dbToModify, dbNotModify)
            );

            logAction.Invoke("Уравнивание шаг 12 - Примечания");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoPrim.GetUpdateUidPrimScript(uidUlTo, dbToModify, dbNotModify, uidUvdTo)
            );

            logAction.Invoke("Уравнивание шаг 13 - Оружие на объекте");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoOhrObjOr.GetUpdateUidOhrorScript(uidUlTo, dbToModify, dbNotModify), null, null, logAction
            );

            logAction.Invoke("Уравнивание шаг 14 - Оружие в КХО");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoKxoOr.GetUpdateUidKxoorScript(uidUlTo, dbToModify, dbNotModify), null, null, logAction
            );

            logAction.Invoke("Уравнивание шаг 15 - Документы");
            var sw3 = Stopwatch.StartNew();
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoDoc.GetUpdateUidocScript(uidUlTo, dbToModify, dbNotModify, uidUvdTo), null, null, logAction
            );
            sw3.Stop();

            // Steps 16 and 17 only write a log line; no script runs for them.
            logAction.Invoke("Уравнивание шаг 16 - Реквизиты докумнта");

            logAction.Invoke("Уравнивание шаг 17");

            logAction.Invoke("Уравнивание шаг 18");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoPlataDoc.GetUpdateUidScript(uidUlTo, dbToModify, dbNotModify, uidUvdTo)
            );

            logAction.Invoke("Уравнивание шаг 19");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoDd.GetUpdateuidScript(uidUlTo, dbToModify, dbNotModify, uidUvdTo)
            );

            logAction.Invoke("Уравнивание шаг 20");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoDg.GetUpdateuidScript(uidUlTo, dbToModify, dbNotModify, uidUvdTo)
            );

            logAction.Invoke("Уравнивание шаг 21");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoDh.GetUpdateuidScript(uidUlTo, dbToModify, dbNotModify, uidUvdTo)
            );

            logAction.Invoke("Уравнивание шаг 22");
            DatabaseHelper.ExecuteNonQueryCommand(
                MgoDk.GetUpdateuidScript(uidUlTo, dbToModify, dbNotModify, uidUvdTo), null, null, logAction
            );

            sw.Stop();
            logAction.Invoke("Уравнивание окончено");
        }
    }
}
