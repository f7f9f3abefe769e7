/*
 * Loads an exchange archive, a zip of JSON and data parts sent from a regional office, into the
 * local MySQL database, and removes rows listed in a delete history. Download makes two passes
 * over the same zip. The first pass finds the header entry, whose name ends in "uvd_uvd", and
 * checks its exchange version. The second pass, run only when the version matches, hands every
 * other entry to SqlDownloader under one shared exchange id. Global InnoDB flushing is relaxed
 * during the load, and the finally block sets it back even when the load throws.
 * DeleteDataByHistory replays delete-history records as parameterized DELETE statements.
 */
using CoreT;
using MySql.Data.MySqlClient;
using Ninject;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads;
using System;
using System.Data.Entity.Core;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ValmeVan.Domain.Services.BinaryExchangeServices.Downloads.BellatorToGuvd
{
    /// <summary>
    /// Every repository below is filled by Ninject through property injection, so an instance has
    /// to come from the kernel for them to be set.
    /// </summary>
    public class DownloadBellatorToGuvd
    {
        [Inject]
        public Repository.IDumpsRepository DumpsRepos { get; set; }

        [Inject]
        public Repository.IOrganizationsRepository OrgsRepos { get; set; }

        [Inject]
        public Repository.IUvdRepository UvdRepos { get; set; }

        [Inject]
        public Repository.IAddressesRepository AddrRepos { get; set; }

        [Inject]
        public Repository.IEmployeesRepository EmplRepos { get; set; }

        [Inject]
        public Repository.IWeaponRoomsRepository WeapRoomsRepos { get; set; }

        [Inject]
        public Repository.IFoundersRepository FoundersRepos { get; set; }

        [Inject]
        public Repository.IServicesRepository ServicesRepos { get; set; }

        [Inject]
        public Repository.ISecuredObjectsRepository SecuredObjectsRepos { get; set; }

        [Inject]
        public Repository.IWeaponsRepository WeaponsRepos { get; set; }

        [Inject]
        public Repository.IDocumentsRepository DocsRepos { get; set; }

        [Inject]
        public Repository.IDdDocumentsRepository DdRepos { get; set; }

        [Inject]
        public Repository.IDgDocumentsRepository DgRepos { get; set; }

        [Inject]
        public Repository.IDhDocumentsRepository DhRepos { get; set; }

        [Inject]
        public Repository.IDkDocumentsRepository DkRepos { get; set; }

        [Inject]
        public Repository.IWorkersRepository WorkersRepos { get; set; }

        [Inject]
        public Repository.IPoDocumentsRepository PoDocumentsRepos { get; set; }

        [Inject]
        public Repository.IDocRekvRepository DocRekvRepos { get; set; }

        [Inject]
        public Repository.ISecuredObjectGunsRepository SecuredObjectGunsRepos { get; set; }

        [Inject]
        public Repository.IPlataDocsRepository PlataDocsRepos { get; set; }

        [Inject]
        public Repository.IAnnotationsRepository AnnotationsRepos { get; set; }

        [Inject]
        public Repository.IGunNormsRepository GunNormsRepos { get; set; }

        /// <summary>
        /// Returns true only when the header was found, its version matched and every part plus the
        /// final mgo_uvd update finished without throwing. Errors are logged through both Logger
        /// and logAction and are not rethrown. The caller learns of a failure only from the false
        /// result.
        /// </summary>
        public bool Download(string filePath, Action<string> logAction, ProgramTypes programType)
        {
            bool result = false;
            DateTime startDownloading = DateTime.Now;
            // Archives for the Chop program type are refused here, before the try. The finally
            // block that restores the database settings therefore does not run on this path, and
            // nothing has been changed yet.
            if (programType == ProgramTypes.Chop)
            {
                logAction.Invoke("Выгрузка предназначается другой программе: ЛРР");
                return false;
            }
                
            long counterLoaded = 0;
            long counterAll = 0;

            bool isExchangeVersionsOk = false;

            try
            {
                logAction.Invoke("Запуск загрузки в базу...");
                string tmpAppPath = PathHelper.GetTmpApplicationPath();
                // This one id is shared by every part loaded in this run and is passed to each
                // SqlDownloader call.
                string exchangeId = Guid.NewGuid().ToString();
                
                
                using (var zippedAppStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (ICSharpCode.SharpZipLib.Zip.ZipFile zf = new ICSharpCode.SharpZipLib.Zip.ZipFile(zippedAppStream))
                    {
                        // The count includes the header entry, so an archive with one header and
                        // two data parts gives 3.
                        counterAll = zf.Count;

                        BellatorDataFromBellatorToGuvd bellatorDataFromBellatorToGuvd = null;
                        // Only the first entry whose name ends in "uvd_uvd" is read, because both
                        // branches below break. If no entry matches, the header stays null,
                        // isExchangeVersionsOk stays false and the method returns false without
                        // touching the database.
                        foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry zippedEntry in zf)
                        {
                            
                            if (zippedEntry.Name.EndsWith("uvd_uvd"))
                            {
                                BellatorDataFromBellatorToGuvd bellatorDataFromBellatorToGuvdSelf = null;
                                using (var stream = zf.GetInputStream(zippedEntry))
                                {
                                    // GetDataFromJsonFile wraps its StreamReader in a using, so
                                    // the entry stream is already closed when this using ends.
                                    bellatorDataFromBellatorToGuvdSelf =
                                        Serialization
                                            .GetDataFromJsonFile<
                                                BellatorDataFromBellatorToGuvd
                                                >(stream);
                                }
                                bellatorDataFromBellatorToGuvd = bellatorDataFromBellatorToGuvdSelf;
                                                
                                Guid uidBellator = bellatorDataFromBellatorToGuvdSelf.UidUvd;
                                string nameOvd = bellatorDataFromBellatorToGuvdSelf.Nameuvd;
                                logAction.Invoke("Загружаются данные по ЛРР: " + nameOvd +
                                                 " (" + uidBellator + ")");
                                logAction.Invoke("Время начала загрузки файла: " +
                                                 DateTime.Now.ToString("HH:mm:ss"));
                                

                                // The header's SoftwareVersion is compared with this program's
                                // ChopExchangeVersion. On a mismatch, the text from
                                // CompareExchangeVersions is logged instead and loading is
                                // skipped.
                                isExchangeVersionsOk =
                                    VersionHelper.IsCompareExchangeVersionsOk(bellatorDataFromBellatorToGuvd.SoftwareVersion,
                                        BinaryExchange.ChopExchangeVersion);
                                
                                if (isExchangeVersionsOk)
                                {
                                    break;
                                }

                                logAction.Invoke(VersionHelper.CompareExchangeVersions(bellatorDataFromBellatorToGuvd.SoftwareVersion,
                                    BinaryExchange.ChopExchangeVersion));
                                
                                break;
                                
                            }


                        }

                        if (isExchangeVersionsOk)
                        {
                            // With the setting at 0, InnoDB writes its log about once per second
                            // instead of at every commit, which speeds up the bulk load. The
                            // setting is GLOBAL, so it affects every session on the server until
                            // the finally block sets it back to 1.
                            DatabaseHelper.ExecuteNonQueryCommand("SET GLOBAL innodb_flush_log_at_trx_commit = 0;");

                            // Notifications already stored for this office are removed before its
                            // new data is loaded.
                            DatabaseHelper.ExecuteScalarCommand(@"DELETE IGNORE
                                FROM mgo_notifications
                                WHERE UidUvd=@bellator",
                                new System.Collections.Generic.List<MySqlParameter>()
                                {
                        new MySqlParameter("bellator", bellatorDataFromBellatorToGuvd.UidUvd)
                                });

                            // The header entry is visited again and counted, but its stream is not
                            // passed on. With 3 entries the log still runs "1 из 3" through "3 из
                            // 3", so the numbers match counterAll.
                            foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry zippedEntry in zf)
                            {
                                counterLoaded++;
                                
                                logAction.Invoke($"Загружается {counterLoaded} из {counterAll} части(ей)...");

                                logAction.Invoke("Время начала загрузки части: " + DateTime.Now.ToString("HH:mm:ss"));
                                using (var stream = zf.GetInputStream(zippedEntry))
                                {
                                    if (!zippedEntry.Name.EndsWith("uvd_uvd"))
                                    {
                                        SqlDownloader.UnpackAndLoadInDbRegion(logAction, zippedEntry, exchangeId, stream,
                                            counterLoaded);
                                    }
                                }

                                logAction.Invoke("Часть " + counterLoaded + " загружена");
                            }
                            
                            DatabaseHelper.ExecuteNonQueryCommand("SET autocommit = 1;");


                            // The load date and the header's TermOfUse are written only after
                            // every part has loaded, so a failure in any part leaves the previous
                            // dateload in place.
                            DatabaseHelper.ExecuteNonQueryCommand(@"UPDATE mgo_uvd
                            SET dateload = CURDATE(), term_of_use = @term
                            WHERE UidUvd=@bellator",
                                new System.Collections.Generic.List<MySqlParameter>()
                                {
                        new MySqlParameter("bellator", bellatorDataFromBellatorToGuvd.UidUvd),
                        new MySqlParameter("term", bellatorDataFromBellatorToGuvd.TermOfUse),
                                });

                            result = true;
                        }
                    }

                }
                

                
            }
            catch (Exception e)
            {
                Logger.WriteLog(e.ToString());
                logAction.Invoke(e.ToString());
            }
            finally
            {
                // Errors while restoring the settings go only to Trace, so they cannot replace the
                // exception already logged by the catch block above.
                try
                {
                    // хз, если здесь не будет ошибки и не выполнится - будет грустно
                    DatabaseHelper.ExecuteNonQueryCommand("SET GLOBAL innodb_flush_log_at_trx_commit = 1;");
                    DatabaseHelper.ExecuteNonQueryCommand("SET FOREIGN_KEY_CHECKS = 1;");
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                }
            }

            logAction.Invoke("Загрузка файла выполнена");
            var endDownloading = DateTime.Now;
            // The cast truncates, so a 90-second load is reported as 1 minute and anything under
            // 60 seconds as 0.
            logAction.Invoke("Общее время загрузки файла: " + (int)(endDownloading - startDownloading).TotalMinutes +
                             " мин.");
            return result;
        }


        /// <summary>
        /// Two connections are needed because svrConnection keeps an open reader for the whole
        /// loop. A MySql.Data connection cannot run another command while its reader is open, so
        /// the deletes go through fixDataConnection. FOREIGN_KEY_CHECKS is a session variable, so
        /// turning it off affects only the deletes on that connection.
        /// </summary>
        public void DeleteDataByHistory(Guid keyOvd, DateTime? unloadDate)
        {
            MySqlConnection svrConnection = DatabaseHelper.GetMySqlConnection("");

            MySqlConnection fixDataConnection = DatabaseHelper.GetMySqlConnection("");

            using (svrConnection)
            {
                using (fixDataConnection)
                {
                    svrConnection.Open();
                    fixDataConnection.Open();
                    new MySqlCommand("SET FOREIGN_KEY_CHECKS = 0;", fixDataConnection).ExecuteNonQuery();

                    MySqlCommand mySqlCommand = new MySqlCommand(@"SELECT EntityKey 
                        FROM mgo_delete_history 
                        WHERE UidUvd=@keyOvd AND (Date BETWEEN @from AND @to)", svrConnection);

                    mySqlCommand.Parameters.Add(new MySqlParameter("keyOvd", keyOvd));
                    // The window starts at midnight of unloadDate, or at
                    // GlobalDictionary.MinMySqlDate when none is given. It ends one tick before
                    // tomorrow's midnight, which covers all of today.
                    mySqlCommand.Parameters.Add(new MySqlParameter("from",
                        unloadDate.GetValueOrDefault(GlobalDictionary.MinMySqlDate).Date));
                    mySqlCommand.Parameters.Add(new MySqlParameter("to", DateTime.Now.AddDays(1).AddTicks(-1)));

                    using (MySqlDataReader dataReader = mySqlCommand.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // Each EntityKey column holds an Entity Framework EntityKey serialized
                            // as XML. It gives the entity set used as the table name and the key
                            // members used as the WHERE columns.
                            string entityKeyXmlStr = dataReader.GetString(0);

                            if (!string.IsNullOrEmpty(entityKeyXmlStr))
                            {
                                EntityKey entityKey = TXmlUtility.XmlStr2Obj<EntityKey>(entityKeyXmlStr);

                                string deleteCommandText = "DELETE IGNORE FROM " + QuoteIdentifier(entityKey.EntitySetName) + " WHERE ";

                                var pks = entityKey.EntityKeyValues;

                                var mySqlParameters = new System.Collections.Generic.List<MySqlParameter>();

                                bool isFirst = true;
                                int paramIndex = 0;
                                // Each key member adds one equality test with its own numbered
                                // parameter. A key {Id=5, UidUvd=g} gives "DELETE IGNORE FROM
                                // `set` WHERE `Id`=@p0 AND `UidUvd`=@p1".
                                foreach (var ek in pks)
                                {
                                    // where условия
                                    if (!isFirst)
                                    {
                                        deleteCommandText += " AND ";
                                    }

                                    string paramName = "p" + paramIndex;
                                    deleteCommandText += QuoteIdentifier(ek.Key) + "=@" + paramName;
                                    mySqlParameters.Add(new MySqlParameter(paramName, ek.Value));

                                    paramIndex++;
                                    isFirst = false;
                                }

                                MySqlCommand mySqlCommandToDelete =
                                    new MySqlCommand(deleteCommandText, fixDataConnection);
                                mySqlCommandToDelete.Parameters.AddRange(mySqlParameters.ToArray());
                                mySqlCommandToDelete.ExecuteNonQuery();
                            }
                        }
                    }


                    new MySqlCommand("SET FOREIGN_KEY_CHECKS = 1;", fixDataConnection).ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The name is wrapped in backticks and any backtick inside it is doubled, so "a`b" becomes
        /// "`a``b`" and null becomes an empty quoted name. Values never go through this; they are
        /// always bound as parameters.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
        }
    }
}
