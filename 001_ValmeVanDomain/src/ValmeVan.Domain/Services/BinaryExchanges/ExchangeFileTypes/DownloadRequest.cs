using System.ServiceModel;

namespace ValmeVan.Domain.Services.BinaryExchanges.ExchangeFileTypes
{
    /// <summary>
    /// Запрос файла у FileService
    /// </summary>
    [MessageContract]
    public class DownloadRequest
    {
        [MessageBodyMember]
        public string FileName;
    }
}
