using System;
using ValmeVan.Domain.Models.DTO;

namespace ValmeVan.Presentation.Infrastructure
{
    /// <summary>
    /// Ключи лицензий. Алгоритм ключей в исходники не входит: ни один ключ не признаётся действительным,
    /// программа работает без лицензии (ProgramContext.HaveLicense = false)
    /// </summary>
    public static class KeyAlg
    {
        public class LicKeyData
        {
            public string ChopNum { get; set; }
        }

        /// <summary>
        /// Отпечаток компьютера, полученный от службы лицензий
        /// </summary>
        public static string Fingerprint { get; private set; }

        public static void SetFingerPrint(string fingerprint)
        {
            Fingerprint = fingerprint;
        }

        /// <summary>
        /// Срок действия лицензии по ключу; пусто, если ключ не действителен
        /// </summary>
        public static string GetTermOfUse(string licKey, Guid uidUl, string namekrat, string ogrn)
        {
            return "";
        }

        /// <summary>
        /// Код доступа по ключу; для недействительного ключа пустой (без номера ЧОП и кода)
        /// </summary>
        public static AccessCode GetAccessCode(string licKey, Guid uidUl, string namekrat, string ogrn)
        {
            return new AccessCode();
        }

        public static LicKeyData GetTmpLicKeyData(string licKey, Guid uidUl, string namekrat, string ogrn)
        {
            return null;
        }
    }
}
