using System;
using System.IO;
using System.Linq;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Подготовка сканов документов к сохранению: изображения сжимаются, остальные файлы берутся как есть
    /// </summary>
    public class ScanDocTransformService : IScanDocTransformService
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };

        public bool DocumentCanProcess(string fileName)
        {
            return DetectImage(fileName) || DetectPdf(fileName);
        }

        public bool DetectImage(string fileName)
        {
            return ImageExtensions.Contains(Path.GetExtension(fileName)?.ToLowerInvariant());
        }

        public bool DetectPdf(string fileName)
        {
            return string.Equals(Path.GetExtension(fileName), ".pdf", StringComparison.OrdinalIgnoreCase);
        }

        public byte[] PrepareGraphicDocument(string documentFullPath)
        {
            var source = File.ReadAllBytes(documentFullPath);
            if (DetectImage(documentFullPath))
                return ImageHelper.SmartCompress(source);
            return source;
        }
    }
}
