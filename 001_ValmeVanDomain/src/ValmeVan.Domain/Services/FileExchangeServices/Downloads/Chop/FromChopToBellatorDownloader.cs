/*
 * Loads an exported organisation data set into the main "valmevan" database. If no organisation
 * with uidUlTo exists, the whole load goes to FromBellatorToBellatorDownloader. Otherwise the data
 * is staged in a temporary database, tmp_<loadSession>, and rejected unless it belongs to the same
 * organisation and is synced. On acceptance, new records are copied and history changes between
 * the two upload timestamps are applied. Conflicting changes are returned as questions for an
 * inspector, and ApplyInspectorChanges later runs the SQL of the accepted ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Extensions;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class FromChopToBellatorDownloader
    {
        private readonly IUnitOfWork _unitOfWork;


        public FromChopToBellatorDownloader(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// The result carries a Downloaded flag. On the accepted path it also carries the inspector
        /// data built below.
        /// </summary>
        internal DownloadChopResult Download(ChopData data, string filePath, Action<string> logAction, Guid uidUvd, string login, string loadSession,
                                             Guid uidUlTo)
        {
            var dr = new DownloadChopResult();

            var orgForDownload = _unitOfWork.OrgsRepos.Entities.FirstOrDefault(o => o.UidUl == uidUlTo);

            if (orgForDownload == null)
            {
                dr.Downloaded = new FromBellatorToBellatorDownloader(_unitOfWork).Download(data, filePath, logAction, uidUvd, login, loadSession);
                return dr;
            }

            // For example, loadSession "abc" gives the staging database name "tmp_abc".
            var tmpDbName = "tmp_" + loadSession;
            var tmpDbOps = new TmpDbOperations(_unitOfWork);

            //перенос данных в бд tmp_<loadSession>
            tmpDbOps.TransferChopAndParentsToTmpDb(loadSession, tmpDbName, data, filePath, logAction, false);

            // This setting is global on the server, not per connection. Both return paths below
            // set it back to 1.
            DatabaseHelper.ExecuteNonQueryCommand("SET GLOBAL innodb_flush_log_at_trx_commit = 0;");


            // Rejected when the found organisation's UidUl differs from the one in the data, or
            // when the data's organisation is not marked IsSynced.
            if (orgForDownload.UidUl != data.Org.UidUl || !data.Org.IsSynced)
            {
                var message = "Нельзя загружать в ОЛРР несинхронизированный ЧОП." + Environment.NewLine +
                              "Сначала выгрузите этот ЧОП из ОЛРР и загрузите в ЧОП.";
                logAction(message);
                DatabaseHelper.ExecuteNonQueryCommand("SET GLOBAL innodb_flush_log_at_trx_commit = 1;");
                dr.Downloaded = false;
                return dr;
            }
            else
            {
                //перенос новых записей
                logAction("Перенос новых записей");
                new NewRecordsTransporter().TransferNewRecords(tmpDbName, "valmevan");

                //применение истрий
                var anuAfterOrg = MySqlHelper.GetMysqlDateTime(orgForDownload.AnotherDbUploadDateTime);
                // There are two cutoffs: the upload time stored on the existing organisation and
                // the one carried in the incoming data. Both are converted to MySQL datetime text.
                var anuAfterFrom = MySqlHelper.GetMysqlDateTime(data.Org.AnotherDbUploadDateTime);
                var tables = HierarchyTransfer.GetTablesForBellatorDownload();
                // For example, ["mgo_ul", "mgo_address"] becomes "'mgo_ul', 'mgo_address'", a
                // quoted comma-separated string that is passed into the generated SQL.
                var tablesForSql = string.Join(", ", tables.Select((t) => "'" + t + "'"));

                var ha = new HistoryApplicator();
                ha.ApplyHistoryChanges(tmpDbName, tablesForSql, anuAfterOrg, "valmevan", false, anuAfterFrom);

                //заполняем варианты для вопросов инспектора
                var hd = new Models.HistoryDataForInspector.HistoryDataForInspector();
                hd.UidUl = orgForDownload.UidUl;
                hd.OrgName = orgForDownload.namekrat;
                hd.TmpDbName = tmpDbName;
                hd.AnotherDbUploadDateTime = data.UploadDate;
                hd.QuestionsForInspector = ha.GetHistoryForInspector(
                    tmpDbName, "valmevan", tablesForSql, anuAfterOrg, anuAfterFrom
                );
                hd.MustAskQuestion = hd.QuestionsForInspector.Any();

                // The organisation's upload date is recorded only when there are no inspector
                // questions. Otherwise it keeps its previous value.
                if(!hd.MustAskQuestion)
                    SetOrgUploadDate(hd.UidUl, hd.AnotherDbUploadDateTime, login);

                // The licence key from the data is saved on every accepted load, whether or not
                // questions remain.
                SaveOrgLicense(hd.UidUl, data.Org.lickey);
                new TmpDbOperations(_unitOfWork).DeleteTmpDb(hd.TmpDbName);

                DatabaseHelper.ExecuteNonQueryCommand("SET GLOBAL innodb_flush_log_at_trx_commit = 1;");

                dr.HistoryDataForInspector = hd;

                dr.Downloaded = true;
                return dr;
            }
        }

        /// <summary>
        /// Stamps the organisation with the incoming upload time, the current local time and login,
        /// and sets ProgType to 1. It commits immediately.
        /// </summary>
        public void SetOrgUploadDate(Guid uidUl, DateTime anotherDbUploadDateTime, string login)
        {
            var orgToUpdate = _unitOfWork.OrgsRepos.GetEntityByKey(uidUl);
            orgToUpdate.AnotherDbUploadDateTime = anotherDbUploadDateTime;
            orgToUpdate.DateDownload = DateTime.Now;
            orgToUpdate.LoginDownload = login;
            orgToUpdate.ProgType = 1;

            _unitOfWork.OrgsRepos.UpdateNoSave(orgToUpdate, orgToUpdate);
            _unitOfWork.Commit();
        }

        /// <summary>
        /// Overwrites the organisation's licence key and commits at once. GetEntityByKey is
        /// expected to find the row.
        /// </summary>
        public void SaveOrgLicense(Guid uidUl, string licKey)
        {
            var orgToUpdate = _unitOfWork.OrgsRepos.GetEntityByKey(uidUl);
            orgToUpdate.lickey = licKey;
            _unitOfWork.OrgsRepos.UpdateNoSave(orgToUpdate, orgToUpdate);
            _unitOfWork.Commit();
        }

        public void ApplyInspectorChanges(List<Models.HistoryDataForInspector.UpdateQuestionData> questionsForInspector)
        {
            // Joins the SQL of the accepted questions and sends it in batches. The counter counts
            // every question, including ones not applied. For example, 250 questions trigger sends
            // after the 100th and 200th, and the remaining 50 are sent at the end. A batch may
            // therefore hold fewer than 100 statements.
            var sb = new System.Text.StringBuilder();

            int executed = 0;
            foreach (var questionData in questionsForInspector)
            {
                if(questionData.Apply)
                    sb.AppendLine(questionData.SqlQuery);

                executed++;
                if (executed >= 100)
                {
                    DatabaseHelper.ExecuteNonQueryCommand(sb.ToString());
                    sb.Clear();
                    executed = 0;
                }
            }

            // This call runs even when the builder is empty, for example when the list is empty or
            // nothing was accepted.
            DatabaseHelper.ExecuteNonQueryCommand(sb.ToString());
        }
    }
}
