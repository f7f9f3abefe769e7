/*
 * Packs a list of files into a zip at the destination path plus ".zip", can then delete the source
 * files, and can replace the zip with an AES-encrypted copy written to the destination path
 * itself. The steps run in that order, so the sources are already gone before encryption begins.
 * With encrypt set, only the encrypted file without an extension remains.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Collections.Generic;
using System;
// http://icsharpcode.github.io/SharpZipLib/Help/Api/ICSharpCode.SharpZipLib.Zip.ZipEntry.html

namespace ValmeVan.Domain.Services.BinaryExchangeServices.Uploads
{
    public class Archive
    {
        #region zipping

        /// <summary>
        /// Returns true whenever it finishes; any I/O or encryption failure surfaces as an
        /// exception instead.
        /// </summary>
        public static bool ArchiveFiles(string destFilePath, List<string> tmpFiles, bool deleteTmpFiles, bool encrypt)
        {
            string destFolder = Path.GetDirectoryName(destFilePath);

            string zipName = destFilePath + ".zip";
            // create archive
            using (ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(zipName)))
            {
                int fileIndex = 1;
                foreach (var file in tmpFiles)
                {
                    zipOutputStream.SetLevel(5);
                    // взять файлы из темп папки, упаковать и сохранить, после упаковки эти файлы удалить
                    string sfile = file;
                    using (FileStream fileStream = File.OpenRead(sfile))
                    {

                        // CleanName turns the source path into a relative entry name with forward
                        // slashes, while Comment keeps the full source path.
                        ZipEntry entry = new ZipEntry(ZipEntry.CleanName(sfile));
                        entry.DateTime = DateTime.Now;
                        entry.Comment = sfile;
                        entry.ZipFileIndex = fileIndex;
                        zipOutputStream.PutNextEntry(entry);
                        fileStream.CopyTo(zipOutputStream);
                        fileStream.Close();
                    }
                    fileIndex++;
                }
                zipOutputStream.Finish();
                zipOutputStream.Close();
            }
            if (deleteTmpFiles)
            {
                foreach (var file in tmpFiles)
                {
                    // Path.Combine returns the second argument unchanged when it is rooted, so
                    // absolute temp paths are deleted as given and relative ones are resolved
                    // against the destination folder.
                    File.Delete(Path.Combine(destFolder, file));
                }
            }
            if (encrypt)
            {
                string destZipFile = destFilePath;
                //шифруем архив
                // шифруем АЕСом, с помощью ключа
                using (var fs = new FileStream(zipName, FileMode.Open, FileAccess.Read))
                {
                    using (var zeincs = new FileStream(destZipFile, FileMode.Create, FileAccess.Write))
                    {
                        AesEncrypting.EncryptFileStream(fs, zeincs);
                    }
                }
                // удаляем зип файл
                File.Delete(zipName);
            }
            return true;
        }
        #endregion zipping
    }
}
