using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Электронная подпись загружаемых файлов: отсоединённая подпись CMS (PKCS#7) лежит рядом с файлом
    /// </summary>
    public static class FileSigner
    {
        public const string SignatureExtension = ".sig";

        public static string GetSignedFilePath(string filePath)
        {
            return filePath + SignatureExtension;
        }

        /// <summary>
        /// Файл подписан и соответствует подписи
        /// </summary>
        public static bool VerifyFile(string filePath)
        {
            string sigPath = GetSignedFilePath(filePath);
            if (!File.Exists(filePath) || !File.Exists(sigPath))
                return false;

            try
            {
                var signedCms = new SignedCms(new ContentInfo(File.ReadAllBytes(filePath)), true);
                signedCms.Decode(File.ReadAllBytes(sigPath));
                signedCms.CheckSignature(true);
                return true;
            }
            catch (CryptographicException ex)
            {
                Logger.WriteLog(ex.ToString());
                return false;
            }
        }
    }
}
