/*
 * Brings parsed data into the local Chop database for the organization uidUlTo. If that
 * organization is absent, the hierarchy, child data and file contents are written directly, the
 * organization is marked synced and duplicates are removed. Otherwise the data is staged in a
 * temporary database and ids are equalized when they differ or the last sync did not finish. Field
 * history is then merged, the chosen tables are copied over, and the organization record is
 * stamped with the upload date, login, kept license key and sync flag.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    class FromBellatorToChopDownloader
    {
        private readonly IUnitOfWork _unitOfWork;

        public FromBellatorToChopDownloader(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        internal bool Download(ChopData data, string filePath, Action<string> logAction,
            string login, string loadSession, Guid uidUlTo)
        {
            // The local organization may have a different id from the incoming data.Org.UidUl.
            // That difference triggers equalization below.
            var dbOrg = _unitOfWork.OrgsRepos.Entities.FirstOrDefault(o => o.UidUl == uidUlTo);
            if (dbOrg == null)
            {
                new HierarchyTransfer(_unitOfWork).AddBellatorToDb(data, null);
                new HierarchyTransfer(_unitOfWork).AddBellatorChildDataToDb(data, null);
                new FileToDbTransporter(_unitOfWork).DownloadChopToDatabase(data, filePath, logAction, loadSession, null);
                _unitOfWork.ChangeDatabase("valmevan");
                var org = _unitOfWork.OrgsRepos.GetEntityByKey(data.Org.UidUl);
                var entity = _unitOfWork.OrgsRepos.GetEntityByEntity(org);
                org.IsSynced = true;
                _unitOfWork.OrgsRepos.UpdateNoSave(org, entity);
                _unitOfWork.Commit();
                DatabaseHelper.RemoveDuplicatesInChop(data.Org.UidUl.ToString(), s => { logAction(@"Удаление двойников в организации " + s); });
                return true;
            }
            // The license key and ChopNum come from the local record. The key is kept aside and
            // restored after the transfer overwrites the organization row.
            string lickey = dbOrg.lickey;
            data.Org.lickey = lickey;
            data.Org.ChopNum = dbOrg.ChopNum;
            string tmpDbName = "tmp_" + loadSession;
            // перенос данных выбранной организации и вышестоящих данных во временную базу, удаление старых
            new TmpDbOperations(_unitOfWork).TransferChopAndParentsToTmpDb(loadSession, tmpDbName, data, filePath, logAction, true);
            DatabaseHelper.ExecuteNonQueryCommand("SET GLOBAL innodb_flush_log_at_trx_commit = 0;");

            // IsSynced is committed as false before equalizing. If a later step throws, the flag
            // stays false and the next import takes this branch again.
            if (dbOrg.UidUl != data.Org.UidUl || !dbOrg.IsSynced)
            {
                _unitOfWork.ChangeDatabase("valmevan");
                var org = _unitOfWork.OrgsRepos.GetEntityByKey(dbOrg.UidUl);
                var entity = _unitOfWork.OrgsRepos.GetEntityByEntity(org);
                org.IsSynced = false;
                _unitOfWork.OrgsRepos.UpdateNoSave(org, entity);
                _unitOfWork.Commit();
                // isSameUvd is true only when the local organization is the sole one in its unit
                // and the incoming unit differs.
                bool isSameUvd = _unitOfWork.OrgsRepos.Entities.Count(e => e.UidUvd == dbOrg.UidUvd) == 1 && dbOrg.UidUvd != data.Org.UidUvd;
                logAction("Выравниваем идентификаторы в базе ЧОП");
                new DatabaseEqualizer().EqualizeDatabase(dbOrg.UidUvd, data.Org.UidUvd, dbOrg.UidUl, data.Org.UidUl, "valmevan", tmpDbName, true, logAction, isSameUvd);
            }

            logAction("Обработка истории");
            List<string> tables = HierarchyTransfer.GetTablesForChopDownload();
            string interestedTables = string.Join(", ", tables.Select(t => "'" + t + "'"));

            // The local and incoming upload times set the history cut-offs compared during the
            // merge.
            string fromDbHistoryDateTime = MySqlHelper.GetMysqlDateTime(dbOrg.AnotherDbUploadDateTime);
            string targetDbHistoryDateTime = MySqlHelper.GetMysqlDateTime(data.Org.AnotherDbUploadDateTime);
            new HistoryApplicator().ApplyHistoryChanges("valmevan", interestedTables, targetDbHistoryDateTime, tmpDbName, true, fromDbHistoryDateTime);
            logAction("Перенос базы ЛРР на базу ЧОП");
            new DataTransfer().TransferDbToAnotherDb(tmpDbName, "valmevan", tables, true);
            _unitOfWork.ChangeDatabase("valmevan");
            // The record is reloaded by the incoming organization key before stamping.
            dbOrg = _unitOfWork.OrgsRepos.GetEntityByKey(data.Org.UidUl);
            dbOrg.AnotherDbUploadDateTime = data.UploadDate;
            dbOrg.DateDownload = DateTime.Now;
            dbOrg.LoginDownload = login;
            dbOrg.lickey = lickey; // лицензию не пересылаем, поэтому восстанавливаем ее
            dbOrg.IsSynced = true;
            var entityDb = _unitOfWork.OrgsRepos.GetEntityByEntity(dbOrg);
            _unitOfWork.OrgsRepos.UpdateNoSave(dbOrg, entityDb);
            _unitOfWork.Commit();
            new TmpDbOperations(_unitOfWork).DeleteTmpDb(tmpDbName);
            DatabaseHelper.RemoveDuplicatesInChop(data.Org.UidUl.ToString(), s => { logAction(@"Удаление двойников в организации " + s); });
            DatabaseHelper.ExecuteNonQueryCommand("SET GLOBAL innodb_flush_log_at_trx_commit = 1;");
            return true;
        }
    }
}
