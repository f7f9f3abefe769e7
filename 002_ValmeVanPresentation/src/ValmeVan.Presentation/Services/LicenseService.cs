/*
 * Thin static wrappers over the remote license service at the database host on port 11890.
 * GetWcfLicenseServiceClient builds and opens a new client for every call. Each public method
 * makes exactly one remote call, closes the client and returns the service's result unchanged.
 */
using System;
using System.ServiceModel;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.LicenseServiceRef;

namespace ValmeVan.Presentation.Services
{
    internal class LicenseService
    {
        /// <summary>
        /// The caller owns the returned open client and closes it after its single call.
        /// </summary>
        private static WcfLicenseServiceClient GetWcfLicenseServiceClient()
        {
            var wcfLicenseServiceClient = new WcfLicenseServiceClient()
                                              {
                                                  Endpoint =
                                                      {
                                                          Address =
                                                              new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress +
                                                                                  ":11890/WcfLicenseService")
                                                      }
                                              };
            wcfLicenseServiceClient.Open();
            return wcfLicenseServiceClient;
        }

        /// <summary>
        /// Проверка есть ли у РСПП или ЛРР доступ к облачной БД
        /// Проверка осуществляется на сервисе лицензирования
        /// </summary>
        /// <param name="webApiClientId">Идентификатор клиента</param>
        /// <param name="programType">РСПП или ЛРР клиент</param>
        /// <returns>True - если есть доступ</returns>
        public static bool IsChopOrBellatorHaveAccessToCloud(String webApiClientId, ValmeVan.Domain.Models.Enums.ProgramTypes programType)
        {
            var client = GetWcfLicenseServiceClient();
            // The domain enum is converted to the service's own enum through its byte value, so
            // both enums must keep the same numeric value for each member.
            var tempProgramType = (ValmeVan.Presentation.LicenseServiceRef.ProgramTypes)((byte)programType);
            var result = client.IsChopOrBellatorHaveAccessToCloud(webApiClientId, tempProgramType);
            client.Close();
            return result;
        }

        public static void ShutdownServerOnUpdateLicense()
        {
            var client = GetWcfLicenseServiceClient();
            client.ShutdownServerOnUpdateLicense();
            client.Close();
        }

        /// <summary>
        /// Sends licenseGuid to GetFingerPrint and returns the fingerprint string as received.
        /// </summary>
        public static string GetServerFingerprint(Guid licenseGuid)
        {
            var client = GetWcfLicenseServiceClient();
            var result = client.GetFingerPrint(licenseGuid);
            client.Close();
            return result;
        }

        /// <summary>
        /// Forwards the license text together with isRegionalDb, which tells the service which
        /// database kind the license belongs to.
        /// </summary>
        public static void SaveLicenseFile(string license, bool isRegionalDb)
        {
            var client = GetWcfLicenseServiceClient();
            client.SaveLicenseFile(license, isRegionalDb);
            client.Close();
        }

        /// <summary>
        /// Returns the text from the service's GetLicenseFileText for the regional or non-regional
        /// database, as chosen by isRegionalDb.
        /// </summary>
        public static string GetBellatorLicenseKey(bool isRegionalDb)
        {
            var client = GetWcfLicenseServiceClient();
            var result = client.GetLicenseFileText(isRegionalDb);
            client.Close();
            return result;
        }
    }
}
