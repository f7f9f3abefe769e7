using System;
using System.Configuration;
using System.IO;
using System.Linq;

namespace ValmeVan.Domain.Helpers
{
    /// <summary>
    /// Папки и файлы программы. Данные лежат в папке Data рядом с программой или в папке из настройки DataPath
    /// </summary>
    public static class PathHelper
    {
        public static string GetApplicationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        private static string GetDataPath()
        {
            string path = ConfigurationManager.AppSettings["DataPath"];
            return CreateDir(string.IsNullOrWhiteSpace(path) ? Path.Combine(GetApplicationPath(), "Data") : path);
        }

        private static string GetUserSettingsDir()
        {
            return CreateDir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bellator"));
        }

        private static string CreateDir(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Эталонные шаблоны, поставляемые с программой
        /// </summary>
        public static string GetEtalonTemplatesPath()
        {
            return Path.Combine(GetApplicationPath(), "Templates");
        }

        private static bool _templatesCopied;

        /// <summary>
        /// Рабочие шаблоны; недостающие копируются из эталонных (один раз за запуск программы)
        /// </summary>
        public static string GetTemplatesPath()
        {
            string path = CreateDir(Path.Combine(GetDataPath(), "Templates"));
            if (!_templatesCopied && Directory.Exists(GetEtalonTemplatesPath()))
            {
                foreach (var file in Directory.GetFiles(GetEtalonTemplatesPath()).Where(f => !File.Exists(Path.Combine(path, Path.GetFileName(f)))))
                    File.Copy(file, Path.Combine(path, Path.GetFileName(file)));
                _templatesCopied = true;
            }
            return path;
        }

        public static string GetMyTemplatesPath(bool create)
        {
            string path = Path.Combine(GetDataPath(), "MyTemplates");
            return create ? CreateDir(path) : path;
        }

        public static string GetMyTemplatesPathLocal(bool create)
        {
            string path = Path.Combine(GetUserSettingsDir(), "MyTemplates");
            return create ? CreateDir(path) : path;
        }

        public static bool IsMyTemplate(string path)
        {
            return path.StartsWith(GetMyTemplatesPath(false)) || path.StartsWith(GetMyTemplatesPathLocal(false));
        }

        /// <summary>
        /// Путь к шаблону: свой шаблон пользователя, если он есть, иначе рабочий
        /// </summary>
        public static string GetTemplatePath(string templateName)
        {
            foreach (var dir in new[] { GetMyTemplatesPathLocal(false), GetMyTemplatesPath(false) })
            {
                if (File.Exists(Path.Combine(dir, templateName))) return Path.Combine(dir, templateName);
            }
            return Path.Combine(GetTemplatesPath(), templateName);
        }

        public static string GetTmpApplicationPath()
        {
            return CreateDir(Path.Combine(Path.GetTempPath(), "Bellator"));
        }

        /// <summary>
        /// Папка файлов сервера (сюда пишет и отсюда читает MySQL: SELECT INTO OUTFILE, LOAD DATA)
        /// </summary>
        public static string GetServerUploadsDir()
        {
            return CreateDir(Path.Combine(GetDataPath(), "ServerUploads"));
        }

        public static string GetAppUploadsDir()
        {
            return CreateDir(Path.Combine(GetDataPath(), "Uploads"));
        }

        /// <summary>
        /// Папка пользователя для выгрузок и напечатанных документов
        /// </summary>
        public static string GetUploadsUserDirectory()
        {
            return CreateDir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Bellator"));
        }

        public static string GetBackupsDir()
        {
            return CreateDir(Path.Combine(GetDataPath(), "Backups"));
        }

        public static string GetLogsDir()
        {
            return CreateDir(Path.Combine(GetDataPath(), "Logs"));
        }

        public static string GetDocsDir()
        {
            return Path.Combine(GetApplicationPath(), "Docs");
        }

        public static string GetUserLoginFilePath(string ip, uint port)
        {
            // ConfigHelper читает файл последнего логина и перед первой записью: файл заводится пустым
            string path = Path.Combine(GetUserSettingsDir(), "login_" + ClearStringForFileName(ip, "_") + "_" + port + ".txt");
            if (!File.Exists(path))
                File.WriteAllText(path, string.Empty);
            return path;
        }

        public static string GetListLoginFilePath()
        {
            return Path.Combine(GetUserSettingsDir(), "logins.txt");
        }

        public static string GetUserIpFilePath()
        {
            return Path.Combine(GetUserSettingsDir(), "ip.txt");
        }

        public static string GetUserPortFilePath()
        {
            return Path.Combine(GetUserSettingsDir(), "port.txt");
        }

        public static string GetServerPortFilePath()
        {
            return Path.Combine(GetUserSettingsDir(), "serverport.txt");
        }

        public static string GetUserZoomFilePath()
        {
            return Path.Combine(GetUserSettingsDir(), "zoom.txt");
        }

        public static string GetUserBellatorFilePath()
        {
            return Path.Combine(GetUserSettingsDir(), "bellator.txt");
        }

        public static string GetUserBanner1HidePath()
        {
            return Path.Combine(GetUserSettingsDir(), "banner.txt");
        }

        public static bool IsRunningFromNetworkDrive()
        {
            try
            {
                return new DriveInfo(Path.GetPathRoot(GetApplicationPath())).DriveType == DriveType.Network;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Убирает из строки символы, недопустимые в имени файла
        /// </summary>
        public static string ClearStringForFileName(string fileName, string replacement = "")
        {
            foreach (char c in Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }))
                fileName = fileName.Replace(c.ToString(), replacement);
            return fileName;
        }
    }
}
