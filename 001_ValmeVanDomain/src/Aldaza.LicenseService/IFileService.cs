/*
 * Declares a WCF service contract with three file operations: uploading a file described by
 * RemoteFileInfo, downloading one via DownloadRequest, and deleting one by name.
 */
using System.ServiceModel;
using ValmeVan.Domain.Extensions;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services.BinaryExchanges.ExchangeFileTypes;

namespace Aldaza.LicenseService
{
    [ServiceContract]
    public interface IFileService
    {
        [OperationContract]
        void UploadFile(RemoteFileInfo request);

        [OperationContract]
        RemoteFileInfo DownloadFile(DownloadRequest request);

        [OperationContract]
        void DeleteFile(string fileName);
    }
}
