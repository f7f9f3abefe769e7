using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ionic.Zip;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Дамп базы данных (mysqldump) и восстановление базы из дампа (mysql).
    /// Сервер, порт, пользователь и пароль берутся из настроенного подключения (DatabaseHelper.GetDc)
    /// </summary>
    public class DumpService
    {
        /// <summary>
        /// Расширение файлов резервных копий
        /// </summary>
        public const string BackupExtension = ".rcp";

        private const string DumpEntryName = "dump.sql";

        /// <summary>
        /// Создаёт дамп базы в папке dumpDir
        /// </summary>
        /// <param name="log">сообщения о ходе работы</param>
        /// <param name="zip">сжать дамп в zip-архив</param>
        /// <param name="saveInDb">сохранить файл дампа ещё и в таблице mgo_dumps</param>
        /// <param name="dumpDir">папка резервных копий</param>
        /// <returns>путь к файлу резервной копии</returns>
        public string CreateDumpOfMySqlDb(Action<string> log, bool zip, bool saveInDb, string dumpDir)
        {
            if (log == null) log = (m) => { };
            var cn = GetConnectionSettings();
            string name = cn.Database + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            string backupPath = Path.Combine(dumpDir, name + BackupExtension);
            string sqlPath = zip ? Path.Combine(dumpDir, name + ".sql") : backupPath;

            log("Создание дампа базы " + cn.Database + "...");
            RunTool("mysqldump", cn,
                "--single-transaction --routines --triggers --default-character-set=utf8mb4 --result-file=\"" + sqlPath + "\" " + cn.Database,
                null);

            if (zip)
            {
                log("Сжатие дампа...");
                using (var zipFile = new ZipFile())
                {
                    zipFile.AddFile(sqlPath, "").FileName = DumpEntryName;
                    zipFile.Save(backupPath);
                }
                File.Delete(sqlPath);
            }

            if (saveInDb)
            {
                DatabaseHelper.ExecuteNonQueryCommand("INSERT INTO mgo_dumps (file_path, data) VALUES (@path, @data)",
                    new List<MySqlParameter> { new MySqlParameter("@path", backupPath), new MySqlParameter("@data", File.ReadAllBytes(backupPath)) });
            }

            log("Дамп базы создан: " + Path.GetFileName(backupPath));
            return backupPath;
        }

        /// <summary>
        /// Восстанавливает базу из резервной копии (сжатой или нет), созданной CreateDumpOfMySqlDb
        /// </summary>
        public void RestoreDumpOfMySqlDb(string backupPath, Action<string> log)
        {
            if (log == null) log = (m) => { };
            var cn = GetConnectionSettings();
            string sqlPath = backupPath;
            bool extracted = false;
            if (ZipFile.IsZipFile(backupPath))
            {
                log("Распаковка резервной копии...");
                sqlPath = backupPath + ".sql";
                using (var zipFile = ZipFile.Read(backupPath))
                using (var output = File.Create(sqlPath))
                {
                    zipFile[DumpEntryName].Extract(output);
                }
                extracted = true;
            }
            try
            {
                log("Восстановление базы " + cn.Database + " из " + Path.GetFileName(backupPath) + "...");
                using (var input = File.OpenRead(sqlPath))
                {
                    RunTool("mysql", cn, "--default-character-set=utf8mb4 " + cn.Database, input);
                }
                log("База восстановлена из " + Path.GetFileName(backupPath));
            }
            finally
            {
                if (extracted) File.Delete(sqlPath);
            }
        }

        private static MySqlConnectionStringBuilder GetConnectionSettings()
        {
            // строка подключения ещё не открытого соединения содержит пароль
            return new MySqlConnectionStringBuilder(DatabaseHelper.GetMySqlConnection().ConnectionString);
        }

        /// <summary>
        /// Утилита MySQL: из папки bin сервера MySQL (Windows), иначе из PATH
        /// </summary>
        private static string GetToolPath(string tool)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                string path = Path.Combine(DatabaseHelper.MySqlBinDefaultPath, tool + ".exe");
                if (File.Exists(path)) return path;
            }
            return tool;
        }

        private static void RunTool(string tool, MySqlConnectionStringBuilder cn, string arguments, Stream input)
        {
            var psi = new ProcessStartInfo(GetToolPath(tool),
                "--protocol=TCP --host=" + cn.Server + " --port=" + cn.Port + " --user=\"" + cn.UserID + "\" " + arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = input != null,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // пароль передаётся через окружение, а не в командной строке
            psi.EnvironmentVariables["MYSQL_PWD"] = cn.Password;

            using (var process = Process.Start(psi))
            {
                var stdout = process.StandardOutput.ReadToEndAsync();
                var stderr = process.StandardError.ReadToEndAsync();
                if (input != null)
                {
                    input.CopyTo(process.StandardInput.BaseStream);
                    process.StandardInput.Close();
                }
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new Exception(tool + " завершился с кодом " + process.ExitCode + ": " + stderr.Result + stdout.Result);
                }
            }
        }
    }
}
