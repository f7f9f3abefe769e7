// Stand-in for the AutoUpdater.NET package (a desktop update dialog, not served by the package registry),
// written for this project: it keeps the settings the code makes and finds no update.
using System.Windows.Threading;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static bool ShowSkipButton { get; set; }

        public static bool ReportErrors { get; set; }

        public static bool OpenDownloadPage { get; set; }

        public static Dispatcher MainDispatcher { get; set; }

        /// <summary>
        /// Проверка обновления по адресу appCast: обновлений нет
        /// </summary>
        public static void Start(string appCast)
        {
        }
    }
}
