using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace ValmeVan.Domain.Services.NouServices
{
    public static class SecurityTokenHelper
    {
        /// <summary>
        /// Текущие дата и время клиента (UTC) с подписью: base64(дата) + "." + base64(SHA256(дата))
        /// </summary>
        public static string GenerateSecureTimeToken()
        {
            var date = Encoding.Unicode.GetBytes(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(date) + "." + Convert.ToBase64String(sha.ComputeHash(date));
            }
        }
    }
}
