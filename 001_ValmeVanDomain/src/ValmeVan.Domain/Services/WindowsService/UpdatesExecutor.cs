/*
 * Applies pending database updates and returns whether they succeeded, logging failures instead of
 * throwing. Progress notifications from the static DbUpdatesService.Updating event are logged
 * while the updates run.
 */
using System;
using ValmeVan.Domain.Services.DbUpdates;

namespace ValmeVan.Domain.Services.WindowsService
{
    public class UpdatesExecutor
    {
        public bool CheckDbAndExecuteupdate(Action beforeUpdate = null)
        {
            DbUpdatesService.Updating += WriteUpdatesLog;

            try
            {
                // Stops before applying anything when the database version is newer than this
                // program.
                if (DbUpdatesService.IsDbMinorVersionNewerThanProg())
                {
                    Logger.WriteLog("=== Версия программы ниже версии базы. Необходимо установить новую версию программы ===");
                    return false;
                }

                // beforeUpdate, which may be null, is passed through unchanged; a null or empty
                // result means the updates applied without error.
                var errorMessages = DbUpdatesService.ApplyUpdates(beforeUpdate);
                if (!String.IsNullOrEmpty(errorMessages))
                {
                    Logger.WriteLog("Ошибка(и) применения обновлений к базе данных: " + errorMessages);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the version check or from applying updates ends here as
                // false.
                Logger.WriteLog("Ошибка применения обновлений: " + ex.ToString());
                return false;
            }

            DbUpdatesService.Updating -= WriteUpdatesLog;

            return true;
        }

        private void WriteUpdatesLog(object s, DbUpdatesService.UpdateInformation updInfo)
        {
            Logger.WriteLog("Применяется обновление: " + updInfo.Message);
        }
    }
}
