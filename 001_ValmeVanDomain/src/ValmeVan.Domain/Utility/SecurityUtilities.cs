using System.Security.Cryptography;
using System.Text;

namespace ValmeVan.Domain.Utility
{
    public static class SecurityUtilities
    {
        /// <summary>
        /// MD5-хэш пароля пользователя (шестнадцатеричная строка)
        /// </summary>
        public static string EncodePassword(string password)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(password ?? "")))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
