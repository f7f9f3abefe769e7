using System;
using System.IO;
using System.ServiceModel;
using Aldaza.LicenseService;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services.BinaryExchanges.ExchangeFileTypes;

namespace ValmeVan.Tests.Exchange
{
    /// <summary>
    /// What the client's wrappers (RSPP-client Services/FileService.cs and ExchangeService.cs) do over WCF: a channel
    /// per call, opened as soon as it is made, closed after the call.
    /// Under Mono a net.tcp channel connects when it is made, and the service reads the preamble of each accepted
    /// connection before it accepts the next: a channel made but left unopened holds up every other client.
    /// </summary>
    public static class ServiceClient
    {
        /// <summary>
        /// The database host as the client passes it (DatabaseHelper.DbAddress/DbPort); the service runs there too
        /// </summary>
        public const string DbAddress = "127.0.0.1";
        public static readonly uint DbPort = new MySqlConnectionStringBuilder(TestDatabase.ConnectionString()).Port;

        private class Callback : IExchangeServiceCallback
        {
            public Action<string> Log;

            public void SendLogMessage(string msg)
            {
                Log(msg);
            }
        }

        // привязка служб из App.config: одна на все три службы
        private static NetTcpBinding Binding()
        {
            var binding = new NetTcpBinding(SecurityMode.None) { MaxBufferSize = int.MaxValue, MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            return binding;
        }

        private static T Open<T>(ChannelFactory<T> factory)
        {
            var channel = factory.CreateChannel();
            ((ICommunicationObject)channel).Open();
            // под Mono открытие фабрики каналов оставляет на потоке свою транзакцию: соединения с БД этого потока входили бы в неё
            System.Transactions.Transaction.Current = null;
            return channel;
        }

        private static string Address(string service)
        {
            return "net.tcp://" + DbAddress + ":11890/" + service;
        }

        /// <summary>
        /// A call of ExchangeService; the service's log comes back through the callback
        /// </summary>
        public static T Exchange<T>(Action<string> log, Func<IExchangeService, T> operation)
        {
            var exchange = Open(new DuplexChannelFactory<IExchangeService>(new InstanceContext(new Callback { Log = log }), Binding(), Address("ExchangeService")));
            T result = operation(exchange);
            // под Mono Close дуплексного канала ждёт сообщения обратного вызова, которого уже не будет (DuplexClientRuntimeChannel.OnClose), до CloseTimeout
            ((ICommunicationObject)exchange).Abort();
            return result;
        }

        /// <summary>
        /// FileService.SendFileToServer: the file goes to the server's files folder; its name there is returned
        /// </summary>
        public static string SendFileToServer(string path)
        {
            var fi = new FileInfo(path);
            string fileGuid = Guid.NewGuid().ToString();
            var files = Open(new ChannelFactory<IFileService>(Binding(), Address("FileService")));
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                files.UploadFile(new RemoteFileInfo { FileName = fi.Name, Length = fi.Length, FileGuid = fileGuid, FileByteStream = fileStream });
            ((ICommunicationObject)files).Close();
            return fileGuid + fi.Name;
        }

        /// <summary>
        /// FileService.DownloadFileFromServer: a file the service made, saved into a folder of its own
        /// </summary>
        public static string DownloadFileFromServer(string serverPath)
        {
            var files = Open(new ChannelFactory<IFileService>(Binding(), Address("FileService")));
            var file = files.DownloadFile(new DownloadRequest { FileName = Path.GetFileName(serverPath) });
            string path = Path.Combine(Installations.FilesDir, Guid.NewGuid().ToString(), file.FileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
                file.FileByteStream.CopyTo(stream);
            file.FileByteStream.Dispose();
            ((ICommunicationObject)files).Close();
            return path;
        }
    }
}
