using Newtonsoft.Json;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ValmeVan.Domain.Services.NouServices
{
    public class NouChopConnectorService
    {
        private string _sshUser = NouSettings.SshUser ?? "<ssh-user>";
        private string _sshPass = NouSettings.SshPassword ?? "<ssh-password>";
        //адрес внешнего ПЦ проведения экзаменов
        private string _host = NouSettings.SshHost ?? "203.0.113.10";
        private int _sshPort = NouSettings.SshPort;
        private string _remoteDirectory = NouSettings.RemoteDirectory ?? @"/home/tp/nou";



        public void StartTaskWithTunnel(uint localPort, uint remotePort, Action action)
        {
            StartTunnelToServer(localPort, remotePort, action);
        }

        public List<NouObj> GetData()
        {
            var nouList = new List<NouObj>();
            try
            {
                using (var sftp = new SftpClient(_host, _sshPort, _sshUser, _sshPass))
                {
                    sftp.Connect();
                    var files = sftp.ListDirectory(_remoteDirectory);
                    foreach (var file in files)
                    {
                        if (file.Name == "." || file.Name == "..") continue;

                        var content = sftp.ReadAllText(file.FullName);
                        var nou = JsonConvert.DeserializeObject<NouObj>(content);
                        nouList.Add(nou);
                    }
                    sftp.Disconnect();
                }

            }
            catch (Exception)
            {
                throw;
            }
            return nouList.Where(n => n.IsActive).ToList();
        }

        //метод для прокидывания порта для доступа к удаленном SQL серверу
        public void StartTunnelToServer(uint localPort, uint remotePort, Action someTask)
        {
            using (var client = new SshClient(_host, _sshPort, _sshUser, _sshPass))
            {
                client.KeepAliveInterval = new TimeSpan(0, 0, 30);
                client.ConnectionInfo.Timeout = new TimeSpan(0, 0, 20);
                client.Connect();

                var port = new ForwardedPortLocal("127.0.0.1", localPort, "127.0.0.1", remotePort);
                client.AddForwardedPort(port);

                port.Exception += delegate (object sender, Renci.SshNet.Common.ExceptionEventArgs e) {
                    Console.WriteLine(e.Exception.ToString());
                };

                port.Start();

                someTask.Invoke();

                port.Stop();
                client.Disconnect();
            }
        }
        
    }
}
