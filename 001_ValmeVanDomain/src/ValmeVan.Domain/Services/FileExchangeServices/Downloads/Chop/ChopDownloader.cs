/*
 * Imports an exchange file into the MySQL database by picking one of several importers. Download
 * first relaxes InnoDB log flushing. For the Chop program type it either decodes a raw .chopl
 * (full) or .chopli (sync) archive and checks its protocol version, or passes already parsed
 * ChopData to a Bellator-to-Bellator or Bellator-to-Chop importer. For other program types, the
 * upload program type of the data picks the importer. Errors are caught, mapped to readable
 * messages and logged, and flushing is reset in a finally block. GetChopData reads an archive's
 * JSON part into a ChopData object of the kind Download accepts as data.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Bellator.Api.Models.UlDTO;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.BinaryExchangeServices.Downloads;
using ulFile = Bellator.Api.Models.UlDTO.UlData;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class ChopDownloader : IChopDownloader
    {
        private readonly IUnitOfWork _unitOfWork;

        public ChopDownloader(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Starts from a fresh DownloadChopResult and sets Downloaded from the chosen importer.
        /// Only the FromChopToBellatorDownloader path replaces the whole object. If no branch
        /// matches, the result is returned as constructed: for example, a Chop program type with
        /// null data and a file ending in neither .chopl nor .chopli.
        /// </summary>
        public DownloadChopResult Download(
            string filePath, Action<string> logAction, ProgramTypes programType,
            Guid uidUvd, string login, ChopData data, Guid uidUlTo)
        {
            DownloadChopResult result = new DownloadChopResult();
            string errorText = null;
            try
            {
                // Setting 0 makes InnoDB flush its log to disk about once a second instead of at
                // every commit, which speeds up a bulk import. The setting is global for the
                // server.
                DatabaseHelper.ExecuteNonQueryCommand("SET GLOBAL innodb_flush_log_at_trx_commit = 0;");

                // The importers name their temporary database "tmp_" plus this id, so each call
                // stages into its own database.
                string loadSession = Guid.NewGuid().ToString();
                if (programType == ProgramTypes.Chop)
                {
                    FileInfo fi = new FileInfo(filePath);
                    // An archive is decoded here only when no parsed data was given. The extension
                    // alone picks the full (.chopl) or the sync (.chopli) deserializer.
                    if (data == null && fi.Name.EndsWith(".chopl"))
                    {
                        logAction.Invoke(DateTime.Now.ToLongTimeString() + " Распаковка... ");
                        MyFileDecoder myFileDecoder = new MyFileDecoder(filePath, Guid.NewGuid().ToString());
                        var listFileNames = myFileDecoder.GetTempFiles(Encoding.Unicode);
                        ulFile data2 = MyFilePartDeserializer.DeserializePartUnicode<ulFile>(listFileNames, false);
                        // A file is accepted only when its protocol version equals the program's;
                        // a lower or a higher version each sets its own error text and skips the
                        // import. Example: a file at version 5 loaded into a program at version 6
                        // is rejected as coming from an older program.
                        if (data2.ExchangeProtocolVersion < ProgramContext.ExchangeProtocolVersion)
                        {
                            errorText = "=== !!! ОШИБКА. ФАЙЛ ВЫГРУЖЕН ИЗ УСТАРЕВШЕЙ ВЕРСИИ ПРОГРАММЫ !!! ===";
                        }
                        else if (data2.ExchangeProtocolVersion > ProgramContext.ExchangeProtocolVersion)
                        {
                            errorText = "=== !!! ОШИБКА. НЕОБХОДИМО ОБНОВИТЬ ВЕРСИЮ ПРОГРАММЫ ДЛЯ ЗАГРУЗКИ ДАННОГО ФАЙЛА !!! ===";
                        }
                        else
                        {
                            // A null return means success; any other text is the error. It
                            // therefore decides Downloaded below.
                            errorText = InjectionKernelHelper.Get<Bellator2ChopFullDownloader>().Download(data2, listFileNames, logAction);
                        }
                        logAction(errorText);
                        result.Downloaded = errorText == null;
                        myFileDecoder.DeleteTempFiles();
                    }
                    else if (data == null && fi.Name.EndsWith(".chopli"))
                    {
                        MyFileDecoder myFileDecoder = new MyFileDecoder(filePath, Guid.NewGuid().ToString());
                        var listFileNames = myFileDecoder.GetTempFiles(Encoding.Unicode);
                        ulFile data2 = MyFilePartDeserializer.DeserializeSyncPartUnicode<ulFile>(listFileNames);
                        if (data2.ExchangeProtocolVersion < ProgramContext.ExchangeProtocolVersion)
                        {
                            errorText = "=== !!! ОШИБКА. ФАЙЛ ВЫГРУЖЕН ИЗ УСТАРЕВШЕЙ ВЕРСИИ ПРОГРАММЫ !!! ===";
                        }
                        else if (data2.ExchangeProtocolVersion > ProgramContext.ExchangeProtocolVersion)
                        {
                            errorText = "=== !!! ОШИБКА. НЕОБХОДИМО ОБНОВИТЬ ВЕРСИЮ ПРОГРАММЫ ДЛЯ ЗАГРУЗКИ ДАННОГО ФАЙЛА !!! ===";
                        }
                        else
                        {
                            errorText = InjectionKernelHelper.Get<Bellator2ChopSyncDownloader>().Download(data2, listFileNames, logAction);
                        }
                        logAction(errorText);
                        result.Downloaded = errorText == null;
                        myFileDecoder.DeleteTempFiles();
                    }
                    else if (data != null && data.UploadProgramType == ProgramTypes.Chop)
                    {
                        result.Downloaded = new FromBellatorToBellatorDownloader(_unitOfWork).Download(
                            data, filePath, logAction, uidUvd, login, loadSession);
                    }
                    else if (data != null && data.UploadProgramType != ProgramTypes.Chop)
                    {
                        result.Downloaded = new FromBellatorToChopDownloader(_unitOfWork).Download(
                            data, filePath, logAction, login, loadSession, uidUlTo);
                    }
                }
                else
                {
                    // This path works only from parsed data, whose upload program type picks the
                    // importer.
                    if (data.UploadProgramType == ProgramTypes.Chop)
                    {
                        result = new FromChopToBellatorDownloader(_unitOfWork).Download(
                            data, filePath, logAction, uidUvd, login, loadSession, uidUlTo);
                    }
                    // передача в ЛРР
                    else
                    {
                        result.Downloaded = new FromBellatorToBellatorDownloader(_unitOfWork).Download(
                            data, filePath, logAction, uidUvd, login, loadSession);
                    }
                }
            }
            catch (Exception ex)
            {
                // The full ToString text is matched, including inner exceptions and stack frames.
                // So a class or method name such as MyFileDecoder or SaveChanges on the stack
                // decides the message. An unmatched exception is logged with its whole text.
                string error = ex.ToString();
                Logger.WriteLog(error, "");
                if (error.Contains("CryptographicException"))
                {
                    error = "=== !!! ОШИБКА РАСШИФРОВКИ ФАЙЛА. ФАЙЛ ПОВРЕЖДЁН !!! ===";
                }
                else if (error.Contains("OutOfMemoryException"))
                {
                    if (error.Contains("MyFileDecoder"))
                    {
                        error = "=== !!! ОШИБКА РАСШИФРОВКИ ФАЙЛА. СЛИШКОМ ДЛИННАЯ СТРОКА !!! ===";
                    }
                    else if (error.Contains("SaveChanges"))
                    {
                        error = "=== !!! ОШИБКА СОХРАНЕНИЯ В БАЗУ. СЛИШКОМ БОЛЬШОЙ ПАКЕТ ДАННЫХ !!! ===";
                    }
                }
                logAction(error);
            }
            finally
            {
                // A failure to restore the setting is swallowed, so it neither replaces the
                // original error nor changes the returned result.
                try
                {
                    DatabaseHelper.ExecuteNonQueryCommand("SET GLOBAL innodb_flush_log_at_trx_commit = 1;");
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Decodes the archive into temp files with no text encoding and deserializes the first
        /// file whose name ends in "4op_4op" as JSON ChopData. It logs the organization's short
        /// name, id and start time, then deletes the temp files. It returns null when no such file
        /// exists.
        /// </summary>
        public ChopData GetChopData(string filePath, Action<string> logAction)
        {
            ChopData result = null;
            logAction("Запуск загрузки в базу...");

            var tempFilePath = PathHelper.GetTmpApplicationPath();
            MyFileDecoder myFileDecoder = new MyFileDecoder(filePath, Guid.NewGuid().ToString());
            var listFileNames = myFileDecoder.GetTempFiles(null);
            foreach (var fileName in listFileNames)
            {
                if (fileName.EndsWith("4op_4op"))
                {
                    using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        result = Serialization.GetDataFromJsonFile<ChopData>(fs);
                    }
                    string orgId = result.Org.UidUl.ToString();
                    string orgName = result.Org.namekrat;
                    logAction("Загружаются данные по ЧОП: " + orgName + " (" + orgId + ")");
                    logAction("Время начала загрузки файла: " + DateTime.Now.ToString("HH:mm:ss"));
                    break;
                }
            }

            myFileDecoder.DeleteTempFiles();
            return result;
        }
    }
}
