/*
 * Loads an exchange package into a MySQL database. It stores the package's organization through
 * the unit of work, then has MyFileDecoder decrypt, decompress and split the file into part files.
 * Each part is streamed to SqlDownloader.UnpackAndLoadInDb, and the temporary files are removed.
 * When dbName is given, the unit of work is switched to it first and this method does not switch
 * it back, so callers restore it themselves.
 */
using System;
using System.IO;
using System.Web;
using ICSharpCode.SharpZipLib.Zip;

using MySql.Data.MySqlClient;

using ValmeVan.Domain;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;



namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class FileToDbTransporter
    {
        private readonly IUnitOfWork _unitOfWork;

        public FileToDbTransporter(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        
        public void DownloadChopToDatabase(ChopData data, string filePath, Action<string> logAction, string loadSession, string dbName = null)
        {
            logAction.Invoke("Загрузка Организации в БД");

            // The switch must come before AddNoSave and Commit so the organization is saved in the
            // target database; null keeps the current one.
            if (dbName != null)
            {
                _unitOfWork.ChangeDatabase(dbName);
            }

            _unitOfWork.OrgsRepos.AddNoSave(data.Org); 
            _unitOfWork.Commit();


            var decoder = new MyFileDecoder(filePath, loadSession);
            var fileList = decoder.GetTempFiles();

            var numOfParts = (long)fileList.Count;
            long uploadedParts = 0;
            
            foreach (var fileName in fileList)
            {
                // The counter rises before the name test, so the log numbers count every part,
                // including those ending in 4op_4op that are skipped.
                uploadedParts++;

                if (fileName.EndsWith("4op_4op") == false)
                {
                    logAction.Invoke(String.Format("Загружается {0} из {1} части(ей)...", uploadedParts, numOfParts));
                    logAction.Invoke("Время начала загрузки части: " + DateTime.Now.ToString("HH:mm:ss"));

                    using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        ZipEntry ze = new ZipEntry(Path.GetFileName(fileName));
                        SqlDownloader.UnpackAndLoadInDb(logAction, ze, loadSession, fs, uploadedParts, dbName);
                    }
                    logAction.Invoke("Часть " + uploadedParts + " загружена");
                }
            }

            // This is reached only after every part has loaded; if one throws, the tmpParts folder
            // stays until the next decoder for that directory clears it.
            decoder.DeleteTempFiles();
            logAction.Invoke("Загрузка файла в БД выполнена");

        }
        
    }
}
