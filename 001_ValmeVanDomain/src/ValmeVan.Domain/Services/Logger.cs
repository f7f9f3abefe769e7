using System;
using System.IO;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Журнал программы: строки пишутся в файл дня в папке логов
    /// </summary>
    public static class Logger
    {
        private static readonly object SyncObj = new object();

        public static string WriteLog(string message, string type = "Info")
        {
            string line = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " [" + type + "] " + message;
            try
            {
                lock (SyncObj)
                {
                    File.AppendAllText(Path.Combine(PathHelper.GetLogsDir(), "log_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt"),
                        line + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
            System.Diagnostics.Trace.WriteLine(line);
            return message;
        }
    }
}
