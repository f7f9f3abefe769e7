using System.Collections.Generic;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Presentation.Infrastructure;

namespace ValmeVan.Domain.Services.CloudServices
{
    /// <summary>
    /// Заголовки авторизации запросов к порталу
    /// </summary>
    public class AuthService
    {
        public Dictionary<string, string> GetAuthTokens(ProgrKindEnum progKind, string clientId)
        {
            return new Dictionary<string, string>
            {
                { "X-ProgKind", ((int)progKind).ToString() },
                { "X-ClientId", clientId ?? "" },
                { "X-Fingerprint", KeyAlg.Fingerprint ?? "" }
            };
        }
    }
}
