/*
 * Imports parsed ChopData into the main "valmevan" database under the chosen unit. It stamps the
 * organization with status 1, the unit and the inspector login, then stages it with its parent
 * data in a temporary database named from the load session. There it gives the rows new ids,
 * copies the listed tables into the main database and drops the temporary one.
 */
using System;
using Bellator.Api.Models.UlDTO;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class FromBellatorToBellatorDownloader
    {
        private readonly IUnitOfWork _unitOfWork;

        public FromBellatorToBellatorDownloader(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        internal bool Download(ChopData data, string filePath, Action<string> logAction,
            Guid uidUvd, string login, string loadSession)
        {
            // Without a chosen unit nothing is changed and false is returned. Otherwise the method
            // returns true, and failures surface as exceptions.
            if (uidUvd == Guid.Empty)
            {
                logAction("Выберите подразделение ЛРР для загрузки");
                return false;
            }
            DateTime tm1 = DateTime.Now;
            data.Org.pr_status = 1;
            data.Uvd.UidUvd = uidUvd;
            data.Org.UidUvd = uidUvd;
            data.Org.inspector = login;
            string tmpDbName = "tmp_" + loadSession;
            // перенос данных выбранной организации и вышестоящих данных во временную базу, удаление старых
            new TmpDbOperations(_unitOfWork).TransferChopAndParentsToTmpDb(loadSession, tmpDbName, data, filePath, logAction, false);

            logAction("Изменение идентификаторов во временной базе на новые");
            new IdsChanger().ChangeOrgIdsAndChildsInDb(tmpDbName, logAction);

            var transferedTables = HierarchyTransfer.GetTablesForBellatorDownload();
            new DataTransfer().TransferDbToAnotherDb(tmpDbName, "valmevan", transferedTables, false);

            new TmpDbOperations(_unitOfWork).DeleteTmpDb(tmpDbName);
            
            DateTime tm2 = DateTime.Now;
            // Elapsed time is cut to whole minutes, so a 119-second load logs 1.
            logAction("Общее время загрузки файла: " + (int) (tm2 - tm1).TotalMinutes + " мин.");
            return true;
        }
    }
}
