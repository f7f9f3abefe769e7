using System;
using System.Diagnostics;
using System.IO;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Helpers
{
    /// <summary>
    /// Файлы, сформированные по шаблонам: сохранение в папку пользователя и открытие
    /// </summary>
    public static class TemplatesHelper
    {
        /// <summary>
        /// Возвращает новое имя файла в папке пользователя для документа по шаблону
        /// </summary>
        /// <param name="templateFileName">Имя файла шаблона</param>
        public static string GetTmpFileName(string templateFileName)
        {
            string name = PathHelper.ClearStringForFileName(Path.GetFileNameWithoutExtension(templateFileName ?? ""), "_");
            if (string.IsNullOrWhiteSpace(name)) name = "Документ";
            string ext = Path.GetExtension(templateFileName ?? "");
            return Path.Combine(PathHelper.GetUploadsUserDirectory(),
                name + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ext);
        }

        /// <summary>
        /// Сохраняет файл в папку пользователя и открывает его программой просмотра системы
        /// </summary>
        /// <param name="fileData">Файл</param>
        public static void ShowFile(FileData fileData)
        {
            if (fileData == null || fileData.FileBytes == null) return;
            string fn = GetTmpFileName(fileData.FileName);
            File.WriteAllBytes(fn, fileData.FileBytes);
            try
            {
                Process.Start(new ProcessStartInfo(fn) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Под Mono/Linux программы просмотра может не быть: файл остается в папке пользователя
                Logger.WriteLog("Не удалось открыть файл " + fn + ": " + ex.Message, "Error");
            }
        }
    }
}
