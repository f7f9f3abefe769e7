using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Transactions;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.Infrastructure;
using ValmeVan.Presentation.Services;
using ValmeVan.Presentation.ViewModel;
using ValmeVan.Tests.Exchange;
using ValmeVan.Tests.Service;
using Xunit;

namespace ValmeVan.Tests.Client
{
    /// <summary>
    /// The client's wrappers of the services (RSPP-client Services: FileService, ExchangeService, LicenseService) with
    /// the client's endpoints and bindings, against the service running in-process (ServiceFixture)
    /// </summary>
    public class ClientServicesTests : IClassFixture<ServiceFixture>, IDisposable
    {
        // Под Mono ChannelFactory ищет контракт конечной точки из App.config ещё и как тип с именем его ConfigurationName
        // ("LicenseServiceRef.IWcfLicenseService"), перебирая типы загруженных сборок, а перебор типов клиента без WPF
        // (PresentationFramework) падает. .NET сопоставляет конечную точку по ConfigurationName и тип не ищет:
        // для Mono эти имена разрешаются в интерфейсы-псевдонимы, наследующие контракты клиента
        private static readonly Dictionary<string, Type> ConfigContracts = new Dictionary<string, Type>
        {
            { "ExchangeServiceRef.IExchangeService", typeof(Presentation.ExchangeServiceRef.IExchangeService) },
            { "LicenseServiceRef.IWcfLicenseService", typeof(Presentation.LicenseServiceRef.IWcfLicenseService) },
            { "FileServiceRef.IFileService", typeof(Presentation.FileServiceRef.IFileService) }
        };

        static ClientServicesTests()
        {
            var aliases = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ClientConfigContracts"), AssemblyBuilderAccess.Run);
            var module = aliases.DefineDynamicModule("ClientConfigContracts");
            foreach (var contract in ConfigContracts)
                module.DefineType(contract.Key, TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract, null, new[] { contract.Value }).CreateType();
            AppDomain.CurrentDomain.TypeResolve += (s, e) => ConfigContracts.ContainsKey(e.Name) ? aliases : null;
        }

        private readonly ServiceFixture _service;
        private readonly List<string> _log = new List<string>();

        public ClientServicesTests(ServiceFixture service)
        {
            _service = service;
            // как App.OnStartup: службы работают на сервере БД
            DatabaseHelper.DbAddress = DatabaseHelper.GetDatabaseServerAddress();
            DatabaseHelper.DbPort = DatabaseHelper.GetDatabaseServerPort();
        }

        public void Dispose()
        {
            // под Mono открытие канала оставляет на потоке свою транзакцию (см. ServiceTests): соединения с БД следующих тестов входили бы в неё
            Transaction.Current = null;
        }

        [Fact]
        public void FileSentToServerIsReadBackAndDeleted()
        {
            string dir = Path.Combine(Path.GetTempPath(), "client-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "обмен.4op");
            // больше мегабайта: привязка клиента должна пропускать такой файл и обратно
            File.WriteAllText(path, string.Concat(Enumerable.Repeat("файл обмена клиента ", 50000)), Encoding.UTF8);
            string onServer;

            Assert.True(FileService.SendFileToServer(path, _log.Add, out onServer));
            Assert.Contains("Отправка окончена", _log);

            string saveDir = Path.Combine(dir, "back");
            Directory.CreateDirectory(saveDir);
            Assert.True(FileService.DownloadFileFromServer(onServer, _log.Add, saveDir));
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(Path.Combine(saveDir, onServer)));

            FileService.DeleteFile(onServer);
            Assert.False(File.Exists(Path.Combine(PathHelper.GetServerUploadsDir(), onServer)));
        }

        [Fact]
        public void ExchangeCallLeavesTheServiceItsDatabasePort()
        {
            // как выгрузка из списка организаций: адрес и порт БД, заданные клиентом при запуске
            // выгрузке нужна папка файлов MySQL, устроенная как на сервере (Installations)
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Installations).TypeHandle);
            // настройки службы в процессе тестов - конфигурация тестов: другим тестам она возвращается прежней
            string configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            byte[] saved = File.ReadAllBytes(configFile);
            try
            {
                ServiceClient.Exchange(_log.Add, exchange => exchange.UploadChop(_service.UidUl, DatabaseHelper.DbAddress, DatabaseHelper.DbPort, ProgramTypes.Chop, 0));

                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                Assert.Equal(ServiceClient.DbPort, new MySqlConnectionStringBuilder(config.ConnectionStrings.ConnectionStrings["BellatorContext"].ConnectionString).Port);
            }
            finally
            {
                File.WriteAllBytes(configFile, saved);
                ConfigurationManager.RefreshSection("connectionStrings");
            }
        }

        [Fact]
        public void ExamResultsFileSentToServerIsLoadedAsAct()
        {
            var kli = Guid.NewGuid();
            TestDatabase.Execute("INSERT INTO mgo_kli (UidKli, UidUl, f, i, o, birthday, dateot, pr_status, SerialNumber) VALUES ('"
                + kli + "', '" + _service.UidUl + "', 'Петров', 'Иван', 'Иванович', '1980-01-02', '2020-03-04', 1, 'SN-CLIENT')");
            var booking = Guid.NewGuid();
            InjectionKernelHelper.Get<ExamResultsProcessor>().SaveResultsInFile(new List<ExamResultForChopDTO>
            {
                new ExamResultForChopDTO { SerialNumber = "SN-CLIENT", LastName = "Петров", FirstName = "Иван", MiddleName = "Иванович", BirthDay = new DateTime(1980, 1, 2),
                    TotalResult = true, Rank = "r5", ProtocolSerial = "П", TestNumber = 16, TestDate = new DateTime(2024, 5, 6), VidPp = 1, ComissName = "Комиссия" }
            }, booking);
            string file = Directory.GetFiles(PathHelper.GetAppUploadsDir(), "*" + booking + ".exres").Single();

            // как окно загрузки файлов: файл на сервер, затем загрузка результатов службой обмена
            string onServer;
            Assert.True(FileService.SendFileToServer(file, _log.Add, out onServer));
            // служба отвечает, но под Mono закрытие дуплексного канала (Close в конце обёртки) не завершается никогда:
            // DuplexClientBase.Close ждёт минуту и бросает TimeoutException, ответ службы теряется
            var error = Record.Exception(() => ExchangeService.DownloadExamResults(onServer));
            Assert.True(error == null || error is TimeoutException, error?.ToString());
            Transaction.Current = null;

            Assert.Equal(1L, Convert.ToInt64(TestDatabase.Scalar("select count(*) from mgo_doc where ParentUid = '" + kli
                + "' and tipdoc = 24 and nomdocstr = '16' and result = 1 and kodkat = 52")));
        }

        [Fact]
        public void LoginTakesTheServerFingerprint()
        {
            KeyAlg.SetFingerPrint(null);
            var login = InjectionKernelHelper.Get<LoginViewModel>();
            login.Login = "admin";

            Assert.True(login.Authenticate("1"));

            Assert.False(string.IsNullOrEmpty(KeyAlg.Fingerprint));
            Assert.False(ProgramContext.HaveLicense);
        }

        [Fact]
        public void LicenceRequestAndLoadReachTheServiceButGiveNoLicence()
        {
            // "запрос файла лицензии": отпечаток сервера, закодированный guid клиента
            var guid = Guid.NewGuid();
            Assert.Equal(new Aldaza.LicenseService.WcfLicenseService().GetFingerPrint(guid), LicenseService.GetServerFingerprint(guid));

            // "загрузка лицензии": файл сохраняется на сервере, сервер просят остановиться
            bool shutdown = false;
            AldazaLicenseServiceCore.OnShutdown = () => shutdown = true;
            try
            {
                LicenseService.SaveLicenseFile("ключ клиента", false);
                LicenseService.ShutdownServerOnUpdateLicense();
            }
            finally
            {
                AldazaLicenseServiceCore.OnShutdown = null;
            }
            Assert.True(shutdown);
            Assert.Equal("ключ клиента", LicenseService.GetBellatorLicenseKey(false));

            // лицензии это не даёт: облако отказывает, программа без лицензии
            Assert.False(LicenseService.IsChopOrBellatorHaveAccessToCloud("5", ProgramTypes.Chop));
            Assert.False(ProgramContext.HaveLicense);
        }
    }
}
