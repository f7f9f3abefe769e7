using System;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Загрузка XML-файлов комиссии и НОУ (.rvd - отчёт по датам, .prot - протоколы, .enr - акты НОУ).
    /// Описания этих форматов в исходниках нет: файл не загружается, причина выводится в журнал загрузки
    /// </summary>
    public class XmlExchange
    {
        public static bool DownloadXmlReportByDates(string xml, Action<string> logAction, Action<int> progressAction, Func<string, bool> askAction)
        {
            return Refuse("отчёт по датам (.rvd)", logAction);
        }

        public static bool DownloadXmlProt(byte[] data, Action<string> logAction, Action<int> progressAction, Func<string, bool> askAction)
        {
            return Refuse("протоколы комиссии (.prot)", logAction);
        }

        public static bool DownloadXmlReportByDatesBytes(byte[] data, string fileName, Action<string> logAction, Action<int> progressAction, Func<string, bool> askAction)
        {
            return Refuse("акты НОУ (" + fileName + ")", logAction);
        }

        private static bool Refuse(string kind, Action<string> logAction)
        {
            string message = "Загрузка файлов XML (" + kind + ") в этой версии программы не поддерживается";
            Logger.WriteLog(message);
            logAction(message);
            return false;
        }
    }
}
