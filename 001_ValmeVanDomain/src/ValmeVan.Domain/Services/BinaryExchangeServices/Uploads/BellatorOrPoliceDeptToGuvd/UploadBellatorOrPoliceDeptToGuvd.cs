/*
 * Builds one outgoing zip archive for a set of regional offices identified by UidUvd. Each office
 * found is first stamped with unload_ver and saved. Then, per office, a JSON header file is
 * written to the temp folder and UvdSqlExporter adds its data part files to the shared fNames
 * list. Afterwards every listed file is packed into a single archive in the server uploads folder,
 * named from the first office, and those part files are deleted. Any failure is logged and
 * rethrown. The end sound and timing trace run only on success.
 */
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Ninject;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ValmeVan.Domain.Services.BinaryExchangeServices.Uploads.BellatorOrPoliceDeptToGuvd
{
    public class UploadBellatorOrPoliceDeptToGuvd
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
        /// Returns a list holding the one archive path. Ids with no matching mgo_uvd row are
        /// skipped silently.
        /// </summary>
        public List<string> Upload(List<Guid> lrrs, Action<string> logAction, DateTime? termOfUse, bool fromPoliceDept)
        {
            List<string> uploadedFiles = new List<string>();
            
            List<mgo_uvd> ovds = new List<mgo_uvd>();
            foreach (Guid bellator in lrrs)
            {
                mgo_uvd ovd = UvdRepos.EntitiesWithTracking.FirstOrDefault(u => u.UidUvd == bellator);
                if (ovd != null)
                {
                    // The tracked entity records which program version this unload came from
                    // before it is passed to AddOrUpdateEntity.
                    ovd.unload_ver = ovd.prog_ver;
                    ovds.Add(ovd);
                    UvdRepos.AddOrUpdateEntity(ovd);
                }
            }

            List<string> fNames = new List<string>();
            
            string archiveName = "";

            Stopwatch stopWatch = Stopwatch.StartNew();
            try
            {
                foreach (mgo_uvd bellator in ovds)
                {
                    Guid uploadIdentificator = Guid.NewGuid();
                    string exchangeID = uploadIdentificator.ToString();

                    BellatorDataFromBellatorToGuvd bellatorDataFromBellatorToGuvd = new BellatorDataFromBellatorToGuvd();
                    
                    string ovdName = bellator.name_uvd;
                    
                    
                    // Only the first office names the archive. The suffix is ".op" when uploading
                    // from a police department and ".uvd" otherwise, and both include prog_ver and
                    // the exchange version.
                    if(string.IsNullOrEmpty(archiveName))
                    {
                        string arhExt = (fromPoliceDept ? "для ЛРР_" + bellator.prog_ver + "_" + BinaryExchange.ChopExchangeVersion +".op" : "для ЦЛРР_" + bellator.prog_ver + "_" + BinaryExchange.ChopExchangeVersion + ".uvd");
                        archiveName = $"{bellator.name_ao}_{DateTime.Now.ToString("dd.MM.yyyy_HH-mm-ss")}_{ovdName}_{arhExt}";
                        archiveName = PathHelper.ClearStringForFileName(archiveName, "_");
                    }
                    
                    // The name ends in "uvd_uvd", which is how the download side picks out the
                    // header entry. The extra Guid keeps headers unique even when two offices
                    // share a name and a timestamp.
                    string fName = $"{bellator.UidUvd}_{DateTime.Now.ToString("dd.MM.yyyy_HH-mm-ss")}_{ovdName}_{Guid.NewGuid()}_для ЦЛРР_{bellator.prog_ver}_{BinaryExchange.ChopExchangeVersion}.uvd_uvd";
                    fName = PathHelper.ClearStringForFileName(fName, "_");
                    bellatorDataFromBellatorToGuvd.FileName = fName;
                    
                    string fPath = Path.Combine(PathHelper.GetTmpApplicationPath(), fName);
                    fNames.Add(fPath);


                    bellatorDataFromBellatorToGuvd.SoftwareVersion =
                        BinaryExchange.ChopExchangeVersion.ToString(CultureInfo.InvariantCulture);

                    // With lazy loading off, navigation properties are not fetched on access for
                    // queries on this context. The setting is not switched back on afterwards.
                    UvdRepos.Context.Configuration.LazyLoadingEnabled = false;




                    // The unload date is written straight in SQL, separately from the
                    // AddOrUpdateEntity call above.
                    DatabaseHelper.ExecuteNonQueryCommand(@"UPDATE mgo_uvd
                            SET dateunload = CURDATE()
                            WHERE UidUvd=@bellator",
                        new List<MySqlParameter>() { new MySqlParameter("bellator", bellator.UidUvd) });


                    // If the row is not found, the header keeps only FileName and SoftwareVersion,
                    // with no UidUvd, name or TermOfUse.
                    mgo_uvd ovd = UvdRepos.Entities.FirstOrDefault(u => u.UidUvd == bellator.UidUvd);
                    if (ovd != null)
                    {
                        bellatorDataFromBellatorToGuvd.UidUvd = ovd.UidUvd;
                        bellatorDataFromBellatorToGuvd.Nameuvd = ovd.name_uvd;
                        bellatorDataFromBellatorToGuvd.TermOfUse = termOfUse;
                    }


                    Serialization.SerializeDataToJsonFile(bellatorDataFromBellatorToGuvd, fPath);
                    bellatorDataFromBellatorToGuvd = null;

                    // ExportUvdData receives fNames and the per-office exchange id, so the parts
                    // it produces are packed into the archive together with this header.
                    UvdSqlExporter.ExportUvdData(logAction, exchangeID, bellator, fNames);
                }

                logAction.Invoke("Формирование архива...");
                string serverUploadsDir = PathHelper.GetServerUploadsDir();

                string archivePath = Path.Combine(serverUploadsDir, archiveName);

                Stopwatch stopWatch2 = Stopwatch.StartNew();
                using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(archivePath))) 
                {
                    int i = 1;
                    // Entries are numbered from 1 in list order, so each office's header comes
                    // before its data parts. Each entry name is the cleaned full path, and the
                    // comment keeps the raw path.
                    foreach (var fName in fNames)
                    {
                        Crc32 crc = new Crc32();
                        // SharpZipLib takes a level from 0 to 9, and 8 gives strong compression.
                        zipStream.SetLevel(8);
                        string file = fName;

                        using (FileStream fs = File.OpenRead(file))
                        {
                            ZipEntry entry = new ZipEntry(ZipEntry.CleanName(file));
                            entry.DateTime = DateTime.Now;
                            entry.Comment = file;
                            entry.ZipFileIndex = i;
                            zipStream.PutNextEntry(entry);
                            fs.CopyTo(zipStream);
                            fs.Close();
                        }
                        
                        
                        i++;
                    }

                    zipStream.Finish();
                    zipStream.Close();
                }
                stopWatch2.Stop();
                TimeSpan ts2 = stopWatch2.Elapsed;
                int elapsedTime2 = ts2.Seconds;

                foreach (var fName in fNames)
                {
                    // The packed part files are removed once the archive has been finished and
                    // closed.
                    File.Delete(Path.Combine(serverUploadsDir, fName));
                }


                uploadedFiles.Add(archivePath);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString());
                // The original exception is kept only as text inside the new one.
                throw new Exception(ex.ToString());
            }
            stopWatch.Stop();
            TimeSpan ts = stopWatch.Elapsed;
            double elapsedTime = ts.TotalSeconds;
            Trace.WriteLine("Total upload seconds: " + elapsedTime);
            new SoundService().EndOperationSound();

            return uploadedFiles;
        }
    }
}
