using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Aldaza.LicenseService;
using PortalStandIn;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.BinaryExchanges.ExchangeFileTypes;
using ValmeVan.Domain.Services.CloudServices;
using Xunit;

namespace ValmeVan.Tests.Service
{
    /// <summary>
    /// The service started in-process on an empty database; then a CHOP (ChopNum 5, no valid key) is registered
    /// and the service restarted as the CHOP program, against the stand-in portal on 127.0.0.1
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        private class LogListener : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { lock (Lines) Lines.Add(message); }
            public override void WriteLine(string message) { Write(message); }
        }

        private readonly LogListener _log = new LogListener();
        public readonly PortalServer Portal;
        public readonly AldazaLicenseServiceCore Core;
        public readonly Guid UidUl = Guid.NewGuid();
        public readonly bool StartedOnEmptyDb;

        public ServiceFixture()
        {
            Trace.Listeners.Add(_log);
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Portal = new PortalServer(((IPEndPoint)free.LocalEndpoint).Port);
            free.Stop();
            Portal.Start();
            PortalSettings.Address = Portal.Address;

            TestDatabase.Drop();
            StartedOnEmptyDb = !DatabaseHelper.CanConnectToDb();
            Core = InjectionKernelHelper.Get<AldazaLicenseServiceCore>();
            Core.Start(Dispatcher.CurrentDispatcher);

            var uidUvd = Guid.NewGuid();
            TestDatabase.Execute("INSERT INTO mgo_uvd (UidUvd, region, OlrrCode, name_uvd) VALUES ('" + uidUvd + "', '77', '1234', 'ОЛРР')");
            TestDatabase.Execute("INSERT INTO mgo_ul (UidUl, UidUvd, namekrat, namefull, ogrn, tiporg, pr_status, ChopNum, lickey, IsSynced) VALUES ('"
                + UidUl + "', '" + uidUvd + "', 'ЧОП Тест', 'ООО ЧОП Тест', '1027700000000', 107, 1, 5, 'NOT-A-KEY', 1)");
            InjectionKernelHelper.Get<SettingsService>().ProgramType = SettingsService.ProgramTypeEnum.Chop;
            Core.Stop();
            Core.Start(Dispatcher.CurrentDispatcher);
        }

        public bool LogHas(string text)
        {
            lock (_log.Lines) return _log.Lines.Any(l => l.Contains(text));
        }

        public void Dispose()
        {
            Core.Stop();
            ProgramContext.ProgramType = ProgramTypes.Bellator;
            Portal.Dispose();
            Trace.Listeners.Remove(_log);
        }
    }

    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private class Callback : IExchangeServiceCallback
        {
            public void SendLogMessage(string msg)
            {
            }
        }

        private const string Host = "net.tcp://127.0.0.1:11890/";
        private readonly ServiceFixture _service;

        public ServiceTests(ServiceFixture service)
        {
            _service = service;
        }

        // привязка служб из App.config: одна на все три службы (под Mono потоковая не делит порт с дуплексной)
        private static NetTcpBinding Binding()
        {
            var binding = new NetTcpBinding(SecurityMode.None) { MaxBufferSize = int.MaxValue, MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            return binding;
        }

        // под Mono открытие фабрики каналов оставляет на потоке свою транзакцию: соединения с БД этого потока входили бы в неё
        private static T Open<T>(ChannelFactory<T> factory)
        {
            var channel = factory.CreateChannel();
            System.Transactions.Transaction.Current = null;
            return channel;
        }

        private IExchangeService Exchange()
        {
            return Open(new DuplexChannelFactory<IExchangeService>(new InstanceContext(new Callback()), Binding(), Host + "ExchangeService"));
        }

        private static T Channel<T>(string path)
        {
            return Open(new ChannelFactory<T>(Binding(), Host + path));
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++) Thread.Sleep(200);
            Assert.True(condition());
        }

        [Fact]
        public void StartsOnEmptyDatabaseAndServesItsVersion()
        {
            Assert.True(_service.StartedOnEmptyDb);
            Assert.True(DatabaseHelper.CanConnectToDb());
            Assert.Equal(221L, Convert.ToInt64(TestDatabase.Scalar("select count(distinct UpdateName) from MigrationsInfo")));

            Assert.Equal(AssemblyHelper.GetProgramVersion(), Exchange().GetServiceVersion());
        }

        [Fact]
        public void FileIsUploadedDownloadedAndDeleted()
        {
            var files = Channel<IFileService>("FileService");
            var content = Encoding.UTF8.GetBytes("файл обмена");
            string guid = Guid.NewGuid().ToString();

            files.UploadFile(new RemoteFileInfo { FileName = "обмен.4op", Length = content.Length, FileGuid = guid, FileByteStream = new MemoryStream(content) });
            var downloaded = files.DownloadFile(new DownloadRequest { FileName = guid + "обмен.4op" });
            var copy = new MemoryStream();
            downloaded.FileByteStream.CopyTo(copy);
            Assert.Equal(content.Length, downloaded.Length);
            Assert.Equal(content, copy.ToArray());

            files.DeleteFile(guid + "обмен.4op");
            Assert.False(File.Exists(Path.Combine(PathHelper.GetServerUploadsDir(), guid + "обмен.4op")));
        }

        [Fact]
        public void LicenceServiceGivesFingerprintAndKeepsLicenceFileButNoKeyIsValid()
        {
            var licence = Channel<IWcfLicenseService>("WcfLicenseService");
            Guid guid = Guid.NewGuid();
            Assert.NotEmpty(licence.GetFingerPrint(guid));
            Assert.Equal(licence.GetFingerPrint(guid), licence.GetFingerPrint(guid));
            Assert.NotEqual(licence.GetFingerPrint(guid), licence.GetFingerPrint(Guid.NewGuid()));
            licence.SaveLicenseFile("ключ ЛРР", false);
            Assert.Equal("ключ ЛРР", licence.GetLicenseFileText(false));
            Assert.False(licence.IsChopOrBellatorHaveAccessToCloud("5", ProgramTypes.Chop));

            // переактивация при запуске: ключа нет - отказ в журнале
            Assert.True(_service.LogHas("Чоп ЧОП Тест не имеет активной лицензии. Автоматическое обновление активации НЕВОЗМОЖНО."));

            InjectionKernelHelper.Get<LicenseActivationService>().ApplyNewChopLicenseKey(_service.UidUl, "ДРУГОЙ-КЛЮЧ");
            Assert.True(_service.LogHas("Ключ активации не подоходит к данному типу программы"));
            Assert.Equal(5, Convert.ToInt32(TestDatabase.Scalar("select ChopNum from mgo_ul where UidUl='" + _service.UidUl + "'")));
            Assert.False(ProgramContext.HaveLicense);
        }

        private static string Setting(string name)
        {
            return (string)TestDatabase.Scalar("select PropertyValue from mgo_settings where PropertyName='" + name + "'");
        }

        [Fact]
        public void StartAllTasksRunsTheTasks()
        {
            // запуск службы уже выполнил задачи за сегодня; принудительный запуск выполняет их снова (новый ServicePassword)
            WaitFor(() => Setting("LastTaskRunDatetime") == DateTime.Today.ToString("s"));
            string password = Setting("ServicePassword");

            Exchange().StartAllTasks();

            WaitFor(() => Setting("ServicePassword") != password);
        }

        [Fact]
        public void NotificationPostedToPortalReachesMgoNotifications()
        {
            string text = "Бронирование принято " + Guid.NewGuid();
            string json = "{\"ChopNotificationId\":\"" + Guid.NewGuid() + "\",\"ChopId\":\"" + _service.UidUl
                + "\",\"NotificationType\":2,\"TimeStamp\":\"" + DateTime.UtcNow.ToString("o") + "\",\"Text\":\"" + text + "\"}";
            using (var http = new HttpClient())
                Assert.True(http.PostAsync(_service.Portal.Address + "test/Chop/notifications?id=5", new StringContent(json, Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);

            WaitFor(() => Convert.ToInt64(TestDatabase.Scalar("select count(*) from mgo_notifications where NotificationText='" + text + "'")) == 1);
        }
    }
}
