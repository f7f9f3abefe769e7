using System.Configuration;

namespace ValmeVan.Domain.Services.NouServices
{
    /// <summary>
    /// Адреса НОУ из appSettings; без настройки (null) действуют адреса, записанные в коде
    /// </summary>
    public static class NouSettings
    {
        /// <summary> API расписания НОУ (ScheduleWebApiClient) </summary>
        public static string ScheduleApiUrl = ConfigurationManager.AppSettings["NouScheduleApiUrl"];

        /// <summary> внешний ПЦ проведения экзаменов, SFTP (NouChopConnectorService) </summary>
        public static string SshHost = ConfigurationManager.AppSettings["NouSshHost"];
        public static int SshPort = int.TryParse(ConfigurationManager.AppSettings["NouSshPort"], out var port) ? port : 22;
        public static string SshUser = ConfigurationManager.AppSettings["NouSshUser"];
        public static string SshPassword = ConfigurationManager.AppSettings["NouSshPassword"];
        public static string RemoteDirectory = ConfigurationManager.AppSettings["NouRemoteDirectory"];
    }
}
