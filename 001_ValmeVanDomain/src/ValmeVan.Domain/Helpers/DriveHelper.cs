using System;
using System.IO;
using System.Linq;

namespace ValmeVan.Domain.Helpers
{
    /// <summary>
    /// Сведения о дисках
    /// </summary>
    public static class DriveHelper
    {
        /// <summary>
        /// Свободное место на диске, где лежит папка
        /// </summary>
        /// <returns>false, если диск определить не удалось</returns>
        public static bool DriveFreeBytes(string folderName, out ulong freeBytes)
        {
            freeBytes = 0;
            try
            {
                string fullPath = Path.GetFullPath(folderName);
                // диск, точка монтирования которого ближе всего к папке
                var drive = DriveInfo.GetDrives()
                    .Where(d => d.IsReady && fullPath.StartsWith(d.RootDirectory.FullName, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(d => d.RootDirectory.FullName.Length)
                    .FirstOrDefault();
                if (drive == null) return false;
                freeBytes = (ulong)drive.AvailableFreeSpace;
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                return false;
            }
        }
    }
}
