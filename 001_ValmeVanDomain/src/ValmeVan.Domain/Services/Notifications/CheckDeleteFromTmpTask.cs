/*
 * Clears the application's temporary directory by deleting each file directly inside it and then
 * removing its tmpParts subdirectory with all its contents. A failure on a single file or on the
 * subdirectory is caught and does not stop the remaining steps. Only an exception outside those
 * inner blocks, such as one from resolving the path or listing the files, is written through the
 * notification writer with its message.
 */
using System;
using System.IO;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.Notifications;


namespace ValmeVan.Domain.Services.Notifications
{
    public class CheckDeleteFromTmp : IMyTask
    {
        NotificationsDbWriterService _notificationWriter;

        public CheckDeleteFromTmp(NotificationsDbWriterService notificationWriter)
        {
            this._notificationWriter = notificationWriter;
        }

        public void ExecuteTask()
        {
            string message = "";

            var dateDo = DateTime.Today.AddDays(-3);

            try
            {
                string path = PathHelper.GetTmpApplicationPath();


                //Выборка всех файлов в директории (без вложенных директорий)
                string[] files = Directory.GetFiles(path, "*.*");
                foreach (string fileName in files)
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception e)
                    {

                    }
                }

                var dirName = @"tmpParts";

                string pathTmpParts = Path.Combine(path, dirName);

                try
                {
                    // The recursive flag removes nested content. If tmpParts does not exist,
                    // Directory.Delete throws DirectoryNotFoundException, which the surrounding
                    // catch absorbs.
                    Directory.Delete(pathTmpParts, true);
                }
                catch (Exception e)
                {

                }
            }
            catch (Exception ex)
            {
                message = "!!! Проверка папки Tmp НЕ выполнена. (" + ex.Message + ")";
                _notificationWriter.Write(GetType().ToString(), message);

            }

            
        }
    }
}
