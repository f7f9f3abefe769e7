/*
 * Declares a plain request-reply WCF contract with no session or callback. It covers license file
 * text, client fingerprints, cloud-access checks and server shutdown on license update.
 */
using System;
using System.ServiceModel;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;

namespace Aldaza.LicenseService
{
    [ServiceContract]
    public interface IWcfLicenseService
    {
        [OperationContract]
        void ShutdownServerOnUpdateLicense();

        [OperationContract]
        bool IsChopOrBellatorHaveAccessToCloud(string webApiClientId, ProgramTypes programType);
        [OperationContract]
        string GetFingerPrint(Guid clientGuid);

        [OperationContract]
        void SaveLicenseFile(string license, bool isRegionalDb);

        [OperationContract]
        string GetLicenseFileText(bool isRegionalDb);
    }
}
