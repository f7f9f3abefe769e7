using System.Configuration;

namespace ValmeVan.Domain.Services.CloudServices
{
    /// <summary>
    /// Адрес портала: настройка PortalAddress из appSettings, по умолчанию WebApiClient.BaseAddress
    /// </summary>
    public static class PortalSettings
    {
        public static string Address = ConfigurationManager.AppSettings["PortalAddress"] ?? WebApiClient.BaseAddress;
    }
}
