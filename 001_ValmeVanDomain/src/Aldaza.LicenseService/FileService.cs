using System.IO;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.BinaryExchanges.ExchangeFileTypes;

namespace Aldaza.LicenseService
{
    /// <summary>
    /// Передача файлов потоком между клиентом и папкой файлов сервера (PathHelper.GetServerUploadsDir)
    /// </summary>
    public class FileService : IFileService
    {
        /// <summary>
        /// Путь файла в папке файлов сервера (берётся только имя файла)
        /// </summary>
        private static string GetServerFilePath(string fileName)
        {
            return Path.Combine(PathHelper.GetServerUploadsDir(), Path.GetFileName(fileName));
        }

        public void UploadFile(RemoteFileInfo request)
        {
            string path = GetServerFilePath(request.FileGuid + request.FileName);
            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                request.FileByteStream.CopyTo(fileStream);
            }
            request.FileByteStream.Close();
            Logger.WriteLog("Файл получен: " + path, "Info");
        }

        public RemoteFileInfo DownloadFile(DownloadRequest request)
        {
            var fileInfo = new FileInfo(GetServerFilePath(request.FileName));
            if (!fileInfo.Exists)
                throw new FileNotFoundException("Файл не найден", request.FileName);
            return new RemoteFileInfo
            {
                FileName = request.FileName,
                Length = fileInfo.Length,
                FileGuid = "",
                FileByteStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read)
            };
        }

        public void DeleteFile(string fileName)
        {
            string path = GetServerFilePath(fileName);
            if (File.Exists(path))
                File.Delete(path);
        }
    }
}
