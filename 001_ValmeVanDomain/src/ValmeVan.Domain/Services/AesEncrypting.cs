using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Шифрование файлов обмена (AES). Ключ и вектор - собственные для этой программы: выводятся из пароля обмена
    /// ЧОП - ЛРР, поэтому файл, выгруженный этой программой, загружается этой же программой
    /// </summary>
    public static class AesEncrypting
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("ValmeVan.Exchange");

        private static readonly byte[] Key;

        private static readonly byte[] IV;

        static AesEncrypting()
        {
            using (var derive = new Rfc2898DeriveBytes(GlobalDictionary.ChopBellatorExchangePass, Salt, 1000))
            {
                Key = derive.GetBytes(32);
                IV = derive.GetBytes(16);
            }
        }

        private static SymmetricAlgorithm CreateAlgorithm()
        {
            var aes = new RijndaelManaged();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Key;
            aes.IV = IV;
            return aes;
        }

        public static void EncryptFileStream(Stream input, Stream output)
        {
            using (var aes = CreateAlgorithm())
            using (var cs = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                input.CopyTo(cs);
                cs.FlushFinalBlock();
            }
        }

        /// <summary>
        /// Расшифровка; для повреждённого или чужого файла - CryptographicException
        /// </summary>
        public static void DecryptFileStream(Stream input, Stream output)
        {
            using (var aes = CreateAlgorithm())
            using (var cs = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
            {
                cs.CopyTo(output);
            }
        }

        public static byte[] EncryptMessage(string message)
        {
            using (var input = new MemoryStream(Encoding.UTF8.GetBytes(message)))
            using (var output = new MemoryStream())
            {
                EncryptFileStream(input, output);
                return output.ToArray();
            }
        }

        public static string DecryptMessageToString(byte[] data)
        {
            using (var input = new MemoryStream(data))
            using (var output = new MemoryStream())
            {
                DecryptFileStream(input, output);
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }
    }
}
