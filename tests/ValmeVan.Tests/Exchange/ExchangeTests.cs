using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Bellator.Api.Models.DTO;
using Bellator.Api.Models.UlDTO;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.FileExchangeServices;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads.Chop;
using Xunit;

namespace ValmeVan.Tests.Exchange
{
    /// <summary>
    /// The exchange jobs at the domain entry points the service operations call (GetChopData/DownloadChop, UploadChop,
    /// UploadBellatorToGuvd/DownloadBellatorToGuvd, DownloadExamResults), between two installations' databases
    /// </summary>
    public class ExchangeTests : IDisposable
    {
        private static readonly Guid UvdChop = Guid.NewGuid();
        private static readonly Guid UvdLrr = Guid.NewGuid();

        private readonly List<string> _log = new List<string>();

        public void Dispose()
        {
            // базы установок не нужны другим тестам; valmevan создаётся заново при следующем EnsureCreated
            Installations.Exec("DROP DATABASE IF EXISTS xchg_lrr; DROP DATABASE IF EXISTS xchg_chop; DROP DATABASE IF EXISTS xchg_guvd; DROP DATABASE IF EXISTS xchg_swap");
            TestDatabase.Drop();
        }

        private void Log(string msg)
        {
            _log.Add(msg);
        }

        private static long Count(string sql)
        {
            return Convert.ToInt64(TestDatabase.Scalar(sql));
        }

        /// <summary>
        /// What the service does for DownloadChop of a .4op: GetChopData, the client picks the organisation, DownloadChop
        /// </summary>
        private DownloadChopResult ImportChopFile(string path, ProgramTypes programType, Guid uidUvd)
        {
            string sent = Installations.Send(path);
            ChopData data = InjectionKernelHelper.Get<ChopDownloader>().GetChopData(sent, Log);
            Guid? uidUlTo = InjectionKernelHelper.Get<SelectOrgServiceForDownload>().GetOrgForDownload(data, programType, Log);
            return InjectionKernelHelper.Get<ChopDownloader>().Download(sent, Log, programType, uidUvd, "admin", data, uidUlTo.Value);
        }

        [Fact]
        public void ChopExportIsImportedIntoLrrAsNewOrganisationUnderNewIds()
        {
            Installations.CreateFresh("xchg_lrr");
            var ul = Guid.NewGuid();
            var kli = Guid.NewGuid();
            Installations.AddUvd(UvdChop, "ЧОП");
            Installations.AddOrg(ul, UvdChop, "Щит", "1027700000001", true);
            Installations.AddKli(kli, ul, "Сидоров");
            Installations.AddAddress(Guid.NewGuid(), kli, 4, "г. Москва, ул. Тверская, 1");
            string file = InjectionKernelHelper.Get<IUploadChopAnywhere>().Upload(ul, Log, ProgramTypes.Chop);
            Assert.EndsWith(".4op", file);

            Installations.Swap("xchg_lrr");
            Installations.AddUvd(UvdLrr, "ЛРР");
            var result = ImportChopFile(file, ProgramTypes.Bellator, UvdLrr);

            Assert.True(result.Downloaded, string.Join("\n", _log));
            Assert.Equal(0L, Count("select count(*) from mgo_ul where UidUl = '" + ul + "'"));
            Assert.Equal("Щит", TestDatabase.Scalar("select namekrat from mgo_ul where ogrn = '1027700000001' and UidUvd = '" + UvdLrr + "'"));
            Assert.Equal("г. Москва, ул. Тверская, 1", TestDatabase.Scalar(
                "select a.addr_full from mgo_kli k join mgo_ul u on u.UidUl = k.UidUl join mgo_address a on a.ParentUid = k.UidKli where u.ogrn = '1027700000001' and k.f = 'Сидоров'"));
        }

        [Fact]
        public void ChangedChopExportIsAppliedAndStatusChangesGoToTheInspector()
        {
            Installations.CreateFresh("xchg_lrr");
            var ul = Guid.NewGuid();
            var kli = Guid.NewGuid();
            var synced = new DateTime(2024, 1, 10, 12, 0, 0);
            // одна и та же организация в обеих базах после прошлой синхронизации
            Installations.AddUvd(UvdChop, "ЧОП");
            Installations.AddOrg(ul, UvdChop, "Щит", "1027700000002", true, synced);
            Installations.AddKli(kli, ul, "Сидоров");
            Installations.Swap("xchg_lrr");
            Installations.AddUvd(UvdLrr, "ЛРР");
            Installations.AddOrg(ul, UvdLrr, "Щит", "1027700000002", true, synced);
            Installations.AddKli(kli, ul, "Сидоров");
            Installations.Swap("xchg_lrr");

            // ЧОП: фамилия и статус сотрудника изменены, принят новый сотрудник
            TestDatabase.Execute("UPDATE mgo_kli SET f = 'Петров', pr_status = 2 WHERE UidKli = '" + kli + "'");
            foreach (var prop in new[] { "f", "pr_status" })
                TestDatabase.Execute(string.Format(
                    "INSERT INTO mgo_update_history (UId, tm, EntityTypeName, EntityKeys, EntityKeyColumns, PropertyName, UidUl, Date) " +
                    "VALUES (uuid(), NOW(), 'mgo_kli', '{0}', 'UidKli', '{1}', '{2}', NOW())", kli, prop, ul));
            Installations.AddKli(Guid.NewGuid(), ul, "Новиков");
            string file = InjectionKernelHelper.Get<IUploadChopAnywhere>().Upload(ul, Log, ProgramTypes.Chop);

            Installations.Swap("xchg_lrr");
            var result = ImportChopFile(file, ProgramTypes.Bellator, UvdLrr);

            Assert.True(result.Downloaded, string.Join("\n", _log));
            Assert.Equal("Петров", TestDatabase.Scalar("select f from mgo_kli where UidKli = '" + kli + "'"));
            Assert.Equal(1L, Count("select count(*) from mgo_kli where UidUl = '" + ul + "' and f = 'Новиков'"));
            Assert.Equal(1L, Count("select pr_status from mgo_kli where UidKli = '" + kli + "'"));
            var question = Assert.Single(result.HistoryDataForInspector.QuestionsForInspector);
            Assert.True(result.HistoryDataForInspector.MustAskQuestion);
            Assert.Equal("mgo_kli", question.TableName);

            // инспектор принимает изменение
            question.Apply = true;
            InjectionKernelHelper.Get<FromChopToBellatorDownloader>().ApplyInspectorChanges(result.HistoryDataForInspector.QuestionsForInspector);
            Assert.Equal(2L, Count("select pr_status from mgo_kli where UidKli = '" + kli + "'"));
        }

        [Fact]
        public void LrrFullAndChangesFilesAreLoadedByTheChopProgram()
        {
            Installations.CreateFresh("xchg_chop");
            var ul = Guid.NewGuid();
            var kli = Guid.NewGuid();
            var newKli = Guid.NewGuid();
            Installations.AddUvd(UvdLrr, "ЛРР");
            Installations.AddOrg(ul, UvdLrr, "Щит", "1027700000003", false);
            Installations.AddKli(kli, ul, "Сидоров");
            Installations.AddAddress(Guid.NewGuid(), ul, 2, "г. Москва, ул. Арбат, 2");
            string full = InjectionKernelHelper.Get<Bellator2ChopUploader>().Upload(ul, Log);

            // ЛРР после выгрузки: новый сотрудник и изменённое имя
            Installations.AddKli(newKli, ul, "Новиков");
            TestDatabase.Execute(string.Format(
                "INSERT INTO mgo_add_history (UId, EntityTypeName, EntityKeys, EntityKeyColumns, UidUl, Date) VALUES (uuid(), 'mgo_kli', '{0}', 'UidKli', '{1}', NOW() + INTERVAL 1 MINUTE)", newKli, ul));
            TestDatabase.Execute(string.Format(
                "INSERT INTO mgo_update_history (UId, EntityTypeName, EntityKeys, EntityKeyColumns, PropertyName, PropertyNewValue, UidUl, Date) " +
                "VALUES (uuid(), 'mgo_kli', '{0}', 'UidKli', 'i', 'Пётр', '{1}', NOW() + INTERVAL 1 MINUTE)", kli, ul));
            string changes = InjectionKernelHelper.Get<Bellator2ChopUploader>().UploadChanges(ul, Log);
            Assert.EndsWith(".chopl", full);
            Assert.EndsWith(".chopli", changes);

            Installations.Swap("xchg_chop");
            var chop = InjectionKernelHelper.Get<ChopDownloader>();
            Assert.True(chop.Download(Installations.Send(full), Log, ProgramTypes.Chop, Guid.Empty, "admin", null, Guid.Empty).Downloaded, string.Join("\n", _log));
            Assert.Equal("г. Москва, ул. Арбат, 2", TestDatabase.Scalar("select addr_full from mgo_address where ParentUid = '" + ul + "'"));
            Assert.Equal(1L, Count("select IsSynced from mgo_ul where UidUl = '" + ul + "'"));

            Assert.True(chop.Download(Installations.Send(changes), Log, ProgramTypes.Chop, Guid.Empty, "admin", null, Guid.Empty).Downloaded, string.Join("\n", _log));
            Assert.Equal(1L, Count("select count(*) from mgo_kli where UidKli = '" + newKli + "'"));
            Assert.Equal("Пётр", TestDatabase.Scalar("select i from mgo_kli where UidKli = '" + kli + "'"));
        }

        [Fact]
        public void LrrDataIsSentToGuvdAndLoadedThere()
        {
            Installations.CreateFresh("xchg_guvd");
            var ul = Guid.NewGuid();
            Installations.AddUvd(UvdLrr, "ЛРР");
            Installations.AddOrg(ul, UvdLrr, "Щит", "1027700000004", false);
            Installations.AddKli(Guid.NewGuid(), ul, "Сидоров");
            var exchange = InjectionKernelHelper.Get<BinaryExchange>();
            string uvdFile = exchange.UploadBellatorToGuvd(new List<Guid> { UvdLrr }, Log, new DateTime(2030, 1, 1), false).Single();
            string opFile = exchange.UploadBellatorToGuvd(new List<Guid> { UvdLrr }, Log, null, true).Single();
            Assert.EndsWith(".uvd", uvdFile);
            Assert.EndsWith(".op", opFile);

            Installations.Swap("xchg_guvd");
            Assert.True(exchange.DownloadBellatorToGuvd(Installations.Send(uvdFile), Log, ProgramTypes.Bellator), string.Join("\n", _log));
            Assert.Equal("Щит", TestDatabase.Scalar("select namekrat from mgo_ul where UidUl = '" + ul + "'"));
            Assert.Equal(1L, Count("select count(*) from mgo_kli where UidUl = '" + ul + "' and f = 'Сидоров'"));
            Assert.Equal(new DateTime(2030, 1, 1), Convert.ToDateTime(TestDatabase.Scalar("select term_of_use from mgo_uvd where UidUvd = '" + UvdLrr + "'")));
        }

        [Fact]
        public void ExamResultsAreSavedToFileAndLoadedAsActs()
        {
            TestDatabase.Recreate();
            var ul = Guid.NewGuid();
            var kli = Guid.NewGuid();
            Installations.AddUvd(UvdLrr, "ЛРР");
            Installations.AddOrg(ul, UvdLrr, "Щит", "1027700000005", false);
            Installations.AddKli(kli, ul, "Сидоров");
            TestDatabase.Execute("UPDATE mgo_kli SET SerialNumber = 'SN-1' WHERE UidKli = '" + kli + "'");
            var results = new List<ExamResultForChopDTO>
            {
                new ExamResultForChopDTO { SerialNumber = "SN-1", LastName = "Сидоров", FirstName = "Иван", MiddleName = "Иванович", BirthDay = new DateTime(1980, 1, 2),
                    TotalResult = true, Rank = "r4", ProtocolSerial = "П", TestNumber = 15, TestDate = new DateTime(2024, 5, 6), VidPp = 1, ComissName = "Комиссия" }
            };
            var processor = InjectionKernelHelper.Get<ExamResultsProcessor>();
            var booking = Guid.NewGuid();
            processor.SaveResultsInFile(results, booking);
            string file = Directory.GetFiles(PathHelper.GetAppUploadsDir(), "*" + booking + ".exres").Single();

            processor.LoadResultsFromFile(Installations.Send(file));

            Assert.Equal(1L, Count("select count(*) from mgo_doc where ParentUid = '" + kli + "' and tipdoc = 24 and nomdocstr = '15' and result = 1 and kodkat = 51"));
        }

        [Fact]
        public void FileFromNewerProtocolOrDamagedFileIsRefused()
        {
            TestDatabase.EnsureCreated();
            var chop = InjectionKernelHelper.Get<ChopDownloader>();

            string part = Path.Combine(Installations.FilesDir, Guid.NewGuid().ToString(), "UlData");
            Directory.CreateDirectory(Path.GetDirectoryName(part));
            ValmeVan.Domain.Services.BinaryExchangeServices.Uploads.Serialization.SerializeDataToJsonFileUnicode(
                new UlData { ExchangeProtocolVersion = ProgramContext.ExchangeProtocolVersion + 1, Ul = new dto_ul() }, part);
            string newer = Path.Combine(Path.GetDirectoryName(part), "newer.chopl");
            new MyFileEncoder().Encode(newer, new List<string> { part }, Path.GetDirectoryName(part), null);
            Assert.False(chop.Download(Installations.Send(newer), Log, ProgramTypes.Chop, Guid.Empty, "admin", null, Guid.Empty).Downloaded);
            Assert.Contains("=== !!! ОШИБКА. НЕОБХОДИМО ОБНОВИТЬ ВЕРСИЮ ПРОГРАММЫ ДЛЯ ЗАГРУЗКИ ДАННОГО ФАЙЛА !!! ===", _log);

            string damaged = Path.Combine(Path.GetDirectoryName(part), "damaged.chopl");
            var bytes = File.ReadAllBytes(newer);
            File.WriteAllBytes(damaged, bytes.Take(bytes.Length - 7).ToArray());
            Assert.False(chop.Download(Installations.Send(damaged), Log, ProgramTypes.Chop, Guid.Empty, "admin", null, Guid.Empty).Downloaded);
            Assert.Contains("=== !!! ОШИБКА РАСШИФРОВКИ ФАЙЛА. ФАЙЛ ПОВРЕЖДЁН !!! ===", _log);
        }
    }
}
