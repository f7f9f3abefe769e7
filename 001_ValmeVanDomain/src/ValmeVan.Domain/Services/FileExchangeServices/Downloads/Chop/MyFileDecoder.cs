/*
 * Turns an encrypted exchange file into plain part files. The constructor resets a tmpParts folder
 * beside the input. GetTempFiles decrypts the input with AesEncrypting, gunzips the result and
 * splits its text on start and end marker lines into one file per part. DeleteTempFiles removes it
 * all afterwards. Every path is fixed in the constructor, and the intermediate files are prefixed
 * with the load session. A second decoder on the same directory wipes the first one's folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;



using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class MyFileDecoder
    {
        private string _filePath;

        private string _loadSession;

        private string _tmpDir;

        private string _decryptedFilePath;

        private string _decryptedAndDecompressedFilePath;

        public MyFileDecoder(string filePath, string loadSession)
        { 
            _filePath = filePath;
            _loadSession = loadSession;

            // The recursive delete clears leftovers of an earlier run. Any failure, such as the
            // folder not existing, is swallowed, and the folder is then recreated empty.
            _tmpDir = Path.Combine( Path.GetDirectoryName(_filePath), "tmpParts");
            try
            {
                Directory.Delete(_tmpDir, true);
            }
            catch (Exception)
            { }
            
            Directory.CreateDirectory(_tmpDir);

            _decryptedFilePath = Path.Combine(_tmpDir, _loadSession + "_CombinedFile.f");
            _decryptedAndDecompressedFilePath = Path.Combine (_tmpDir, _loadSession + "_CombinedDecrFile.f");
        }

        public string GetFileNameFromStartHeader(string row)
        {
            string result = null;
            // The lazy group stops at the first "<<<!", so "!StartOfFile>>>a.sql<<<!" yields
            // "a.sql"; a row without the marker gives null.
            string pattern = "!StartOfFile>>>(.*?)<<<!(.*)";
            Match m = Regex.Match(row, pattern, RegexOptions.Singleline);
            if (m.Success)
            {
                result = m.Groups[1].Value;
            }
            return result;
        }

        public string GetFileNameFromEndHeader(string row)
        {
            string result = null;
            string pattern = "!EndOfFile>>>(.*?)<<<!";
            Match m = Regex.Match(row, pattern, RegexOptions.Singleline);
            if (m.Success)
            {
                result = m.Groups[1].Value;
            }
            return result;
        }

        //Расшифровывает зашифрованный файл filePath в path
        //разделяет расшифрованный файл на отдельные файлы и помещает их в папку dirPath
        public List<string> GetTempFiles(Encoding ourEncoding = null)
        {

            // Code page 1251 is the default, and the split text is read and written back in that
            // same encoding.
            if (ourEncoding == null)
                ourEncoding = Encoding.GetEncoding(1251);
            
            
            
            using (FileStream fr = new FileStream(_filePath, FileMode.Open, FileAccess.Read))
            {
                using (FileStream fw = new FileStream(_decryptedFilePath, FileMode.Create, FileAccess.Write))
                {
                    AesEncrypting.DecryptFileStream(fr, fw);
                }
            }

            using (FileStream fd = new FileStream(_decryptedFilePath, FileMode.Open, FileAccess.Read))
            {
                using (FileStream fdc = new FileStream(_decryptedAndDecompressedFilePath, FileMode.Create, FileAccess.Write))
                {
                    using (var decompressionStream = new System.IO.Compression.GZipStream(fd, System.IO.Compression.CompressionMode.Decompress))
                    {
                        decompressionStream.CopyTo(fdc);
                    }
                }
            }




            var result = new List<string>();
            using (StreamReader sr = new StreamReader(_decryptedAndDecompressedFilePath, ourEncoding))
            {
                string line = "";
                string fileName = null;
                StreamWriter fw = null;

                // The text must begin with a start marker, since every other line goes to the
                // current writer. Marker lines are not copied. A name seen twice is listed twice
                // and appended to the same file.
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.StartsWith("!StartOfFile>>>"))
                    {
                        fileName = GetFileNameFromStartHeader(line);
                        var s = GetPartFilePath(fileName);
                        result.Add(s);
                        fw = new StreamWriter(s, true, ourEncoding);
                    }
                    else if (line.StartsWith("!EndOfFile>>>"))
                    {
                        fw.Dispose();
                    }
                    else
                    {
                        fw.WriteLine(line);
                    }
                }
            }
            return result;
        }




        private string GetPartFilePath(string fileName)
        {
            // Rejects names that resolve outside tmpDir. "a.sql" passes. "..\x.sql", an absolute
            // path elsewhere, or an empty name throw InvalidDataException; an empty name resolves
            // to tmpDir itself, which lacks the trailing separator.
            var s = Path.Combine(_tmpDir, fileName);
            var baseDir = Path.GetFullPath(_tmpDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(s);
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Invalid part file name: " + fileName);
            return s;
        }

        public void DeleteTempFiles()
        {
            File.Delete(_decryptedFilePath);
            File.Delete(_decryptedAndDecompressedFilePath);
            Directory.Delete(_tmpDir, true);
        }

        /// <summary>
        /// These are templates for the markers GetTempFiles parses. The end template's leading
        /// newline puts the end marker on its own line even when a part's content has no final
        /// newline.
        /// </summary>
        public static string FilesStartSeparator = "!StartOfFile>>>{0}<<<!" + Environment.NewLine;
        public static string FilesEndSeparator = Environment.NewLine + "!EndOfFile>>>{0}<<<!" + Environment.NewLine;

    }
}
