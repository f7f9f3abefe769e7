using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services;

namespace Aldaza.LicenseService
{
    /// <summary>
    /// Служба лицензий: отпечаток сервера, файл лицензии ЛРР, доступ к облаку, остановка сервера
    /// </summary>
    public class WcfLicenseService : IWcfLicenseService
    {
        public void ShutdownServerOnUpdateLicense()
        {
            Logger.WriteLog("Остановка сервера для обновления лицензии", "Info");
            if (AldazaLicenseServiceCore.OnShutdown != null)
                AldazaLicenseServiceCore.OnShutdown();
        }

        public bool IsChopOrBellatorHaveAccessToCloud(string webApiClientId, ProgramTypes programType)
        {
            if (programType == ProgramTypes.Chop)
                return new WebApiClient(ProgrKindEnum.Chop, webApiClientId).TestChopHaveAccess();
            return new WebApiClient(ProgrKindEnum.Bellator, webApiClientId).TestOlrrHaveAccess();
        }

        /// <summary>
        /// Отпечаток компьютера сервера (имя, число процессоров, MAC-адреса), закодированный guid клиента
        /// </summary>
        public string GetFingerPrint(Guid clientGuid)
        {
            var macs = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(m => !string.IsNullOrEmpty(m))
                .OrderBy(m => m);
            string machine = Environment.MachineName + ";" + Environment.ProcessorCount + ";" + string.Join(",", macs);
            using (var sha = SHA256.Create())
            {
                string hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(machine))).Replace("-", "");
                return EncodeWithGuid(hash, clientGuid);
            }
        }

        /// <summary>
        /// Текст, закодированный байтами guid (раскодируется тем же guid)
        /// </summary>
        public string EncodeWithGuid(string text, Guid guid)
        {
            byte[] key = guid.ToByteArray();
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            for (int i = 0; i < data.Length; i++)
                data[i] ^= key[i % key.Length];
            return Convert.ToBase64String(data);
        }

        private static string GetLicenseFilePath(bool isRegionalDb)
        {
            return Path.Combine(PathHelper.GetApplicationPath(), isRegionalDb ? "license_regional.lk9" : "license.lk9");
        }

        public void SaveLicenseFile(string license, bool isRegionalDb)
        {
            File.WriteAllText(GetLicenseFilePath(isRegionalDb), license);
        }

        public string GetLicenseFileText(bool isRegionalDb)
        {
            string path = GetLicenseFilePath(isRegionalDb);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
