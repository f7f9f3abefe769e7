/*
 * Loads a zipped table dump into MySQL. An upload method copies one zip entry's stream to a file
 * in the server uploads directory, and SplitMySqlFileByPackets cuts that file into numbered packet
 * files of at most 9999 records. Each packet is then imported with LOAD DATA INFILE and deleted.
 * Fields end with a tab plus "erminator" and rows with a newline plus "erminator", which is why
 * the splitter looks for lines that start with "erminator". The two upload methods differ only in
 * how a failed packet is handled.
 */
using ICSharpCode.SharpZipLib.Zip;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads
{
    public class SqlDownloader
    {
        private static string CombineInside(string baseDir, string fileName)
        {
            var path = Path.Combine(baseDir, fileName);
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("Недопустимое имя записи архива: " + fileName);
            }
            return path;
        }

        public static void CopyStream(Stream input, Stream output)
        {
            // Copies in 32 KB chunks until Read returns 0; neither stream is closed or rewound
            // here.
            byte[] buffer = new byte[32768];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }

        public static void UnpackAndLoadInDb(Action<string> logAction, ZipEntry ze, string loadSession, Stream s, long currentPart, string dbName=null)
        {
            // The table name runs from the first "mgo_" to the last underscore, so an entry named
            // "mgo_orders_3.tbl" gives "mgo_orders".
            var startIndex = ze.Name.IndexOf("mgo_");
            var endIndex = ze.Name.LastIndexOf("_");
            var tableName = ze.Name.Substring(startIndex, endIndex - startIndex);

            // The session id in the name keeps loads of the same table apart; CreateNew below
            // throws if this file already exists.
            var filePath = CombineInside(PathHelper.GetServerUploadsDir(), tableName + "_" + loadSession + ".tbl");
            var tmpPath = CombineInside(PathHelper.GetTmpApplicationPath(), tableName + "_" + loadSession + ".tbl");


            logAction.Invoke("Распаковка...");
            using (var fileStream = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write))
            {
                CopyStream(s, fileStream);
            }
            
            logAction.Invoke("Распаковка выполнена в "+DateTime.Now.ToString("HH:mm:ss"));

            logAction.Invoke("Разбивка файла на пакеты...");
            var packetPaths = SqlDownloader.SplitMySqlFileByPackets(filePath);
                        
            logAction.Invoke("Загрузка данных в базу");
            var i = 1;
            var cnt = packetPaths.Count;
            foreach(var packetPath in packetPaths)
            {
                logAction.Invoke("Загрузка пакета " + currentPart + "." + i + " из " + currentPart +"." + cnt);
                Trace.WriteLine("Загрузка пакета " + tableName + " " + i + " из " + currentPart +"." + cnt);

                // In MySQL string literals \t and \n are escapes, so fields end with a tab plus
                // "erminator" and rows with a newline plus "erminator", the markers
                // SplitMySqlFileByPackets keeps at packet edges. REPLACE overwrites rows with
                // duplicate keys, and the SET statements turn off unique and foreign-key checks
                // and binary logging before the load.
                var convertToCsvSqlQuery = " SET unique_checks=0; SET FOREIGN_KEY_CHECKS = 0; SET sql_log_bin=0; LOAD DATA INFILE '" + packetPath.Replace("'", "''") + "' REPLACE  INTO TABLE `" + tableName.Replace("`", "``") + "` FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator';";

                // LOAD DATA INFILE reads the path on the MySQL server's host, so packetPath has to
                // be reachable there. An exception here stops the loop and leaves the remaining
                // packets and the unpacked file on disk.
                DatabaseHelper.ExecuteNonQueryCommand(convertToCsvSqlQuery, dbName: dbName);

                logAction.Invoke("Пакет загружен");

                // Each packet is removed as soon as it is loaded; the whole file is removed only
                // after all packets.
                File.Delete(packetPath);
                i++;
            }

            File.Delete(filePath);
        }


        /// <summary>
        /// Same flow as UnpackAndLoadInDb, but each packet runs with autocommit off and an explicit
        /// COMMIT, and a failed packet is logged and skipped rather than stopping the load.
        /// </summary>
        public static void UnpackAndLoadInDbRegion(Action<string> logAction, ZipEntry ze, string loadSession, Stream s, long currentPart, string dbName = null)
        {
            var startIndex = ze.Name.IndexOf("mgo_");
            var endIndex = ze.Name.LastIndexOf("_");
            var tableName = ze.Name.Substring(startIndex, endIndex - startIndex);

            var filePath = CombineInside(PathHelper.GetServerUploadsDir(), tableName + "_" + loadSession + ".tbl");
            var tmpPath = CombineInside(PathHelper.GetTmpApplicationPath(), tableName + "_" + loadSession + ".tbl");


            logAction.Invoke("Распаковка...");
            using (var fileStream = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write))
            {
                CopyStream(s, fileStream);
            }

            logAction.Invoke("Распаковка выполнена в " + DateTime.Now.ToString("HH:mm:ss"));

            logAction.Invoke("Разбивка файла на пакеты...");
            var packetPaths = SqlDownloader.SplitMySqlFileByPackets(filePath);

            logAction.Invoke("Загрузка данных в базу");
            var i = 1;
            var cnt = packetPaths.Count;
            foreach (var packetPath in packetPaths)
            {
                logAction.Invoke("Загрузка пакета " + currentPart + "." + i + " из " + currentPart + "." + cnt);
                Trace.WriteLine("Загрузка пакета " + tableName + " " + i + " из " + currentPart + "." + cnt);

                var convertToCsvSqlQuery = " SET autocommit=0; SET unique_checks=0; SET FOREIGN_KEY_CHECKS = 0; SET sql_log_bin=0; LOAD DATA INFILE '" + packetPath.Replace("'", "''") + "' REPLACE  INTO TABLE `" + tableName.Replace("`", "``") + "` FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'; COMMIT; ";
                try
                {
                    DatabaseHelper.ExecuteNonQueryCommand(convertToCsvSqlQuery, dbName: dbName);
                }
                catch (Exception ex)
                { 
                    // The error goes to both Trace and Logger; the packet is still reported as
                    // loaded and then deleted.
                    Trace.WriteLine(ex.ToString());
                    Logger.WriteLog(ex.ToString());
                }
                logAction.Invoke("Пакет загружен");

                File.Delete(packetPath);
                i++;
            }

            File.Delete(filePath);
        }





        /// <summary>
        /// Returns the packet paths in order, named filePath plus "_1", "_2" and so on; the caller
        /// loads and deletes them.
        /// </summary>
        public static List<string> SplitMySqlFileByPackets(string filePath)
        {         
            var resultFilesList = new List<string>();
            long i = 1;
            long j = 1;
            // i starts at 1 and is bumped after each record, so a packet is closed when i reaches
            // 10000, that is after 9999 records.
            long limit = 10000;

            using (var sourceFile = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // Packets are written with the reader's encoding, code page 1251, so the text
                // keeps the same encoding as the source file.
                using (var reader = new StreamReader(sourceFile, Encoding.GetEncoding(1251)))
                {
                    string fileName = filePath + "_" + j;
                    resultFilesList.Add(fileName);

                    var targetFile = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                    var writer = new StreamWriter(targetFile, reader.CurrentEncoding);

                    // Holds the "erminator" line that ended the previous record, since it belongs
                    // to the start of the next one.
                    string oldLine = "";


                                                                                                
                        while (reader.Peek() > -1)
                        {
                            StringBuilder recordSb = new StringBuilder();
                            string line = "";
                            

                            if (!String.IsNullOrEmpty(oldLine))
                            {
                                recordSb.Append(oldLine);
                                oldLine = "";
                            }

                            // ReadLine drops the newline, so it is put back. A record ends when a
                            // line starting with "erminator" is reached or the stream runs out.
                            // The row terminator is thus split, with the "\n" ending this record
                            // and "erminator" starting the next.
                            do
                            {                              
                                line = reader.ReadLine() + "\n";
                                if (!line.StartsWith("erminator"))
                                {
                                    recordSb.Append(line);
                                }
                                else
                                {
                                    oldLine = line;
                                }                                
                            } while (!line.StartsWith("erminator") && !reader.EndOfStream);


                        string record = recordSb.ToString();
                        // A blank tail in the first slot of a packet at end of file is skipped, so
                        // no empty record is written.
                        if (i == 1 && reader.EndOfStream && string.IsNullOrWhiteSpace(record))
                        {
                            continue;
                        }

                        else
                        {
                            // The first record of a packet loses its leading "erminator" (9
                            // characters), so the packet starts with data rather than a row
                            // terminator.
                            if (i == 1 && record.StartsWith("erminator"))
                            {
                                record = record.Substring(9, record.Length - 9);
                            }
                            
                            // The last record of the file gets "erminator" appended, completing
                            // its closing newline-plus-"erminator".
                            if (reader.EndOfStream)
                            {
                                record = record + "erminator";
                            }                            
                            writer.Write(record);
                            i++;

                            if (i == limit && !reader.EndOfStream)
                            {
                                // Completes the row terminator of the packet's last record before
                                // the new file is opened, so every full packet ends with a whole
                                // terminator.
                                writer.Write("erminator");

                                i = 1;
                                j++;

                                // Only the current writer and stream are disposed here; the final
                                // pair is disposed after the loop.
                                writer.Dispose();
                                targetFile.Dispose();

                                fileName = filePath + "_" + j;
                                resultFilesList.Add(fileName);

                                targetFile = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                                writer = new StreamWriter(targetFile, reader.CurrentEncoding);
                            }

                        }
                    }

                    writer.Dispose();
                    targetFile.Dispose();
                }
            }

            return resultFilesList;
        }
        
    }
}
