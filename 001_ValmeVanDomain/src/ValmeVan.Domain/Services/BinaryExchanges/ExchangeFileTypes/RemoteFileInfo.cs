using System;
using System.IO;
using System.ServiceModel;

namespace ValmeVan.Domain.Services.BinaryExchanges.ExchangeFileTypes
{
    /// <summary>
    /// Файл, передаваемый потоком через FileService: заголовки и тело-поток
    /// </summary>
    [MessageContract]
    public class RemoteFileInfo : IDisposable
    {
        [MessageHeader(MustUnderstand = true)]
        public string FileName;

        [MessageHeader(MustUnderstand = true)]
        public long Length;

        [MessageHeader(MustUnderstand = true)]
        public string FileGuid;

        [MessageBodyMember(Order = 1)]
        public Stream FileByteStream;

        public void Dispose()
        {
            if (FileByteStream != null)
            {
                FileByteStream.Close();
                FileByteStream = null;
            }
        }
    }
}
