/*
 * Prepares a separate database for an incoming package. It creates the database, builds its tables
 * from the package's script, and adds hierarchy records through HierarchyTransfer, optionally with
 * child data. It then loads the package file into it with FileToDbTransporter. The shared unit of
 * work points at that database while loading and is switched back afterwards.
 */
using System;
using System.Web;

using MySql.Data.MySqlClient;

using ValmeVan.Domain;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;



namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class TmpDbOperations  
    {
        private readonly IUnitOfWork _unitOfWork;


        public TmpDbOperations (IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }



        internal void DeleteTmpDb(string tmpDbName)
        {
            DatabaseHelper.ExecuteNonQueryCommand(String.Format("DROP DATABASE `{0}`", tmpDbName));
        }


        public void TransferChopAndParentsToTmpDb(String loadSession, string dbName, ChopData data, string filePath, Action<string> logAction, bool withUvdChilds)
        {
            DatabaseHelper.ExecuteNonQueryCommand(DatabaseHelper.GetCreateDatabaseScript (dbName));
            DatabaseHelper.ExecuteNonQueryCommand(data.CreateTablesScript, null, dbName);

            var initialDbName = _unitOfWork.DatabaseName;

            new HierarchyTransfer(_unitOfWork).AddBellatorToDb(data, dbName);

            if (withUvdChilds == true)
            {
                new HierarchyTransfer(_unitOfWork).AddBellatorChildDataToDb(data, dbName);
            }

            new FileToDbTransporter(_unitOfWork).DownloadChopToDatabase(data
                , filePath
                , logAction
                , loadSession
                , dbName);

            
            // DownloadChopToDatabase leaves the unit of work on dbName, so this restores the
            // database captured before it. The restore is skipped if any earlier step throws.
            _unitOfWork.ChangeDatabase(initialDbName);
            
        }

        
    }
}
