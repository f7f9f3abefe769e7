using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop;

namespace ValmeVan.Domain.Services.FileExchangeServices
{
    /// <summary>
    /// Упаковка частей в файл обмена - обратное MyFileDecoder: части с заголовками начала и конца одним текстом,
    /// затем GZip, затем шифрование AES
    /// </summary>
    public class MyFileEncoder
    {
        /// <summary>
        /// Упаковывает файлы parts в файл filePath. Кодировка текста: ourEncoding, а если она не указана - кодировка
        /// первой части по её метке (UTF-16 у частей в Unicode), иначе windows-1251, как читает MyFileDecoder
        /// </summary>
        public void Encode(string filePath, List<string> parts, string tmpDir, Encoding ourEncoding = null)
        {
            string session = Guid.NewGuid().ToString();
            string combinedFilePath = Path.Combine(tmpDir, session + "_CombinedFile.f");
            string compressedFilePath = Path.Combine(tmpDir, session + "_CombinedComprFile.f");

            if (ourEncoding == null)
            {
                ourEncoding = Encoding.GetEncoding(1251);
                if (parts.Count > 0)
                {
                    using (var sr = new StreamReader(parts[0], ourEncoding, true))
                    {
                        sr.Peek();
                        ourEncoding = sr.CurrentEncoding;
                    }
                }
            }

            using (var sw = new StreamWriter(combinedFilePath, false, ourEncoding))
            {
                foreach (var part in parts)
                {
                    string partName = Path.GetFileName(part);
                    sw.Write(string.Format(MyFileDecoder.FilesStartSeparator, partName));
                    using (var sr = new StreamReader(part, ourEncoding, true))
                    {
                        char[] buffer = new char[32768];
                        int read;
                        while ((read = sr.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            sw.Write(buffer, 0, read);
                        }
                    }
                    sw.Write(string.Format(MyFileDecoder.FilesEndSeparator, partName));
                }
            }

            using (var fs = new FileStream(combinedFilePath, FileMode.Open, FileAccess.Read))
            using (var fc = new FileStream(compressedFilePath, FileMode.Create, FileAccess.Write))
            using (var compressionStream = new GZipStream(fc, CompressionMode.Compress))
            {
                fs.CopyTo(compressionStream);
            }

            using (var fc = new FileStream(compressedFilePath, FileMode.Open, FileAccess.Read))
            using (var fw = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                AesEncrypting.EncryptFileStream(fc, fw);
            }

            File.Delete(combinedFilePath);
            File.Delete(compressedFilePath);
        }
    }
}
