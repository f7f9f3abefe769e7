using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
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
    /// The service beside the installations' databases, started in-process as its program starts it. Its daily tasks
    /// are marked as run today, so that nothing of its own works in the database while the tests swap installations
    /// </summary>
    public class ExchangeServiceFixture : IDisposable
    {
        private readonly AldazaLicenseServiceCore _core;

        public ExchangeServiceFixture()
        {
            TestDatabase.Recreate();
            InjectionKernelHelper.Get<SettingsService>().LastTaskRunDatetime = DateTime.Now;
            ExchangeMappingConfig.Configure();
            _core = InjectionKernelHelper.Get<AldazaLicenseServiceCore>();
            _core.Start(Dispatcher.CurrentDispatcher);
        }

        public void Dispose()
        {
            _core.Stop();
            ProgramContext.ProgramType = ProgramTypes.Bellator;
        }
    }

    /// <summary>
    /// The exchange jobs through the service the way FileLoadDialog runs them: the file sent with FileService, then the
    /// ExchangeService operation (GetChopData/DownloadChop, DownloadBellatorToGuvd, DownloadExamResults), between two
    /// installations' databases; the service works in the database of the installation that receives the file.
    /// Files the service makes (UploadChop, UploadBellatorToGuvd/UploadPoliceDeptToBellator) are fetched with FileService
    /// </summary>
    public class ExchangeTests : IClassFixture<ExchangeServiceFixture>, IDisposable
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
            lock (_log) _log.Add(msg);
        }

        private string LogText()
        {
            lock (_log) return string.Join("\n", _log);
        }

        /// <summary>
        /// The service's messages come back one-way through the callback, possibly after the operation's reply
        /// </summary>
        private void AssertLogged(string text)
        {
            for (int i = 0; i < 100 && !LogText().Contains(text); i++) Thread.Sleep(100);
            Assert.Contains(text, LogText());
        }

        private static long Count(string sql)
        {
            return Convert.ToInt64(TestDatabase.Scalar(sql));
        }

        /// <summary>
        /// FileLoadDialog with a .4op: the file sent, then ExchangeService.DownloadChop of the client: GetChopData,
        /// the organisation picked on the client, DownloadChop
        /// </summary>
        private DownloadChopResult DownloadChop(string path, ProgramTypes programType, Guid uidUvd)
        {
            string fileNameOnServer = ServiceClient.SendFileToServer(path);
            return ServiceClient.Exchange(Log, exchange =>
            {
                ChopData chopData = exchange.GetChopData(fileNameOnServer);
                Guid? uidUlTo = InjectionKernelHelper.Get<SelectOrgServiceForDownload>().GetOrgForDownload(chopData, programType, Log);
                return exchange.DownloadChop(fileNameOnServer, ServiceClient.DbAddress, ServiceClient.DbPort, programType, uidUvd, "admin", chopData, uidUlTo.Value);
            });
        }

        /// <summary>
        /// FileLoadDialog with a .chopl/.chopli: the file sent, then ExchangeService.DownloadChopNew of the client
        /// </summary>
        private DownloadChopResult DownloadChopNew(string path)
        {
            string fileNameOnServer = ServiceClient.SendFileToServer(path);
            return ServiceClient.Exchange(Log, exchange =>
                exchange.DownloadChop(fileNameOnServer, ServiceClient.DbAddress, ServiceClient.DbPort, ProgramTypes.Chop, Guid.Empty, "admin", null, Guid.Empty));
        }

        /// <summary>
        /// FileLoadDialog with a .uvd/.op: the file sent, then ExchangeService.DownloadBellatorToGuvd of the client
        /// </summary>
        private bool DownloadBellatorToGuvd(string path)
        {
            string fileNameOnServer = ServiceClient.SendFileToServer(path);
            return ServiceClient.Exchange(Log, exchange =>
                exchange.DownloadBellatorToGuvd(fileNameOnServer, ServiceClient.DbAddress, ServiceClient.DbPort, ProgramTypes.Bellator));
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
            // выгрузка организации из программы ЧОП, как её вызывает список организаций
            string file = ServiceClient.Exchange(Log, exchange => exchange.UploadChop(ul, ServiceClient.DbAddress, ServiceClient.DbPort, ProgramTypes.Chop, 0));
            Assert.EndsWith(".4op", file);

            Installations.Swap("xchg_lrr");
            Installations.AddUvd(UvdLrr, "ЛРР");
            var result = DownloadChop(ServiceClient.DownloadFileFromServer(file), ProgramTypes.Bellator, UvdLrr);

            Assert.True(result.Downloaded, LogText());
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
            var result = DownloadChop(file, ProgramTypes.Bellator, UvdLrr);

            Assert.True(result.Downloaded, LogText());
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
            string full = ServiceClient.Exchange(Log, exchange => exchange.UploadChop(ul, ServiceClient.DbAddress, ServiceClient.DbPort, ProgramTypes.Bellator, 0));

            // ЛРР после выгрузки: новый сотрудник, новые адрес и документ сотрудника с оружием (mgo_dg) (в истории - имена таблиц, как их пишет AddHistoryRepository), изменённое имя
            var addr = Guid.NewGuid();
            var doc = Guid.NewGuid();
            var dg = Guid.NewGuid();
            Installations.AddKli(newKli, ul, "Новиков");
            Installations.AddAddress(addr, kli, 4, "г. Москва, ул. Новая, 3");
            TestDatabase.Execute("INSERT INTO mgo_doc (uidoc, ParentUid, ParentType, tipdoc, nomdocstr) VALUES ('" + doc + "', '" + kli + "', 4, 1, 'Н-7')");
            TestDatabase.Execute("INSERT INTO mgo_dg (uid, uidoc, UidKxoor) VALUES ('" + dg + "', '" + doc + "', '" + Guid.NewGuid() + "')");
            foreach (var added in new[] { "'mgo_kli', '" + newKli + "', 'UidKli'", "'mgo_address', '" + addr + "', 'UidAddr'", "'mgo_doc', '" + doc + "', 'uidoc'", "'mgo_dg', '" + dg + "', 'uid'" })
                TestDatabase.Execute(string.Format(
                    "INSERT INTO mgo_add_history (UId, EntityTypeName, EntityKeys, EntityKeyColumns, UidUl, Date) VALUES (uuid(), {0}, '{1}', NOW() + INTERVAL 1 MINUTE)", added, ul));
            TestDatabase.Execute(string.Format(
                "INSERT INTO mgo_update_history (UId, EntityTypeName, EntityKeys, EntityKeyColumns, PropertyName, PropertyNewValue, UidUl, Date) " +
                "VALUES (uuid(), 'mgo_kli', '{0}', 'UidKli', 'i', 'Пётр', '{1}', NOW() + INTERVAL 1 MINUTE)", kli, ul));
            string changes = ServiceClient.Exchange(Log, exchange => exchange.UploadChop(ul, ServiceClient.DbAddress, ServiceClient.DbPort, ProgramTypes.Bellator, 1));
            Assert.EndsWith(".chopl", full);
            Assert.EndsWith(".chopli", changes);

            Installations.Swap("xchg_chop");
            Assert.True(DownloadChopNew(ServiceClient.DownloadFileFromServer(full)).Downloaded, LogText());
            Assert.Equal("г. Москва, ул. Арбат, 2", TestDatabase.Scalar("select addr_full from mgo_address where ParentUid = '" + ul + "'"));
            Assert.Equal(1L, Count("select IsSynced from mgo_ul where UidUl = '" + ul + "'"));
            // та же полная выгрузка ещё раз: предприятие уже загружено, изменения несёт только файл изменений
            Assert.False(DownloadChopNew(ServiceClient.DownloadFileFromServer(full)).Downloaded);
            AssertLogged("=== !!! ЗАГРУЗКА ОТМЕНЕНА, т.к. предприятие уже загружено. Загрузите файл изменений (.chopli) !!! ===");

            Assert.True(DownloadChopNew(ServiceClient.DownloadFileFromServer(changes)).Downloaded, LogText());
            Assert.Equal(1L, Count("select count(*) from mgo_kli where UidKli = '" + newKli + "'"));
            Assert.Equal("Пётр", TestDatabase.Scalar("select i from mgo_kli where UidKli = '" + kli + "'"));
            Assert.Equal("г. Москва, ул. Новая, 3", TestDatabase.Scalar("select addr_full from mgo_address where UidAddr = '" + addr + "' and ParentUid = '" + kli + "'"));
            Assert.Equal("Н-7", TestDatabase.Scalar("select nomdocstr from mgo_doc where uidoc = '" + doc + "' and ParentUid = '" + kli + "'"));
            Assert.Equal(1L, Count("select count(*) from mgo_dg where uid = '" + dg + "' and uidoc = '" + doc + "'"));
        }

        [Fact]
        public void LrrDataIsSentToGuvdAndLoadedThere()
        {
            Installations.CreateFresh("xchg_guvd", "xchg_lrr");
            var ul = Guid.NewGuid();
            Installations.AddUvd(UvdLrr, "ЛРР");
            Installations.AddOrg(ul, UvdLrr, "Щит", "1027700000004", false);
            Installations.AddKli(Guid.NewGuid(), ul, "Сидоров");
            // ЛРР выгружает для ЦЛРР (.uvd), подразделение полиции - для ЛРР (.op)
            string uvdFile = ServiceClient.Exchange(Log, exchange => exchange.UploadBellatorToGuvd(new List<Guid> { UvdLrr }, ServiceClient.DbAddress, ServiceClient.DbPort, new DateTime(2030, 1, 1)).Single());
            string opFile = ServiceClient.Exchange(Log, exchange => exchange.UploadPoliceDeptToBellator(new List<Guid> { UvdLrr }, ServiceClient.DbAddress, ServiceClient.DbPort, null).Single());
            Assert.EndsWith(".uvd", uvdFile);
            Assert.EndsWith(".op", opFile);

            Installations.Swap("xchg_guvd");
            Assert.True(DownloadBellatorToGuvd(ServiceClient.DownloadFileFromServer(uvdFile)), LogText());
            Assert.Equal("Щит", TestDatabase.Scalar("select namekrat from mgo_ul where UidUl = '" + ul + "'"));
            Assert.Equal(1L, Count("select count(*) from mgo_kli where UidUl = '" + ul + "' and f = 'Сидоров'"));
            Assert.Equal(new DateTime(2030, 1, 1), Convert.ToDateTime(TestDatabase.Scalar("select term_of_use from mgo_uvd where UidUvd = '" + UvdLrr + "'")));

            Installations.Swap("xchg_guvd");
            Installations.Swap("xchg_lrr");
            Assert.True(DownloadBellatorToGuvd(ServiceClient.DownloadFileFromServer(opFile)), LogText());
            Assert.Equal(1L, Count("select count(*) from mgo_kli where UidUl = '" + ul + "' and f = 'Сидоров'"));
            Assert.Null(TestDatabase.Scalar("select term_of_use from mgo_uvd where UidUvd = '" + UvdLrr + "'") as DateTime?);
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

            string fileNameOnServer = ServiceClient.SendFileToServer(file);
            Assert.True(ServiceClient.Exchange(Log, exchange => exchange.DownloadExamResults(fileNameOnServer)));

            Assert.Equal(1L, Count("select count(*) from mgo_doc where ParentUid = '" + kli + "' and tipdoc = 24 and nomdocstr = '15' and result = 1 and kodkat = 51"));
        }

        [Fact]
        public void FileFromNewerProtocolOrDamagedFileIsRefused()
        {
            TestDatabase.EnsureCreated();

            string part = Path.Combine(Installations.FilesDir, Guid.NewGuid().ToString(), "UlData");
            Directory.CreateDirectory(Path.GetDirectoryName(part));
            ValmeVan.Domain.Services.BinaryExchangeServices.Uploads.Serialization.SerializeDataToJsonFileUnicode(
                new UlData { ExchangeProtocolVersion = ProgramContext.ExchangeProtocolVersion + 1, Ul = new dto_ul() }, part);
            string newer = Path.Combine(Path.GetDirectoryName(part), "newer.chopl");
            new MyFileEncoder().Encode(newer, new List<string> { part }, Path.GetDirectoryName(part), null);
            Assert.False(DownloadChopNew(newer).Downloaded);
            AssertLogged("=== !!! ОШИБКА. НЕОБХОДИМО ОБНОВИТЬ ВЕРСИЮ ПРОГРАММЫ ДЛЯ ЗАГРУЗКИ ДАННОГО ФАЙЛА !!! ===");

            string damaged = Path.Combine(Path.GetDirectoryName(part), "damaged.chopl");
            var bytes = File.ReadAllBytes(newer);
            File.WriteAllBytes(damaged, bytes.Take(bytes.Length - 7).ToArray());
            Assert.False(DownloadChopNew(damaged).Downloaded);
            AssertLogged("=== !!! ОШИБКА РАСШИФРОВКИ ФАЙЛА. ФАЙЛ ПОВРЕЖДЁН !!! ===");
        }
    }
}
