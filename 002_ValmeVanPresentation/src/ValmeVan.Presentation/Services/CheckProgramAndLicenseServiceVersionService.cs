/*
 * Checks that the running program's version equals the version reported by the exchange service.
 * It returns an empty string when they match and a user-facing Russian message otherwise. Failures
 * are logged and turned into messages instead of thrown, so callers only need to test the result
 * for emptiness.
 */
using System;
using System.ServiceModel;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;

namespace ValmeVan.Presentation.Services
{
    public class CheckProgramAndLicenseServiceVersionService
    {
        public string Check()
        {
            var result = "";

            try
            {
                var clientProgramVersion = AssemblyHelper.GetProgramVersion();
                var lrrtServiceVersion = ExchangeService.GetServiceVersion();
                if (clientProgramVersion != lrrtServiceVersion)
                {
                    result = string.Format("Версия программы ({0}) и сервиса лицензий ({1}) не совпадают, а должны совпадать!", clientProgramVersion, lrrtServiceVersion);
                }
            }
            catch (ActionNotSupportedException exception)
            {
                // ActionNotSupportedException means the service did not recognize the requested
                // operation, and this code reports that as a version difference.
                Logger.WriteLog(exception.ToString(), "");
                result = "Версия программы и сервиса лицензий отличаются. Обновите программу.";
            }
            catch(Exception ex)
            {
                Logger.WriteLog(ex.ToString(), "");
                result = "Ошибка связи с сервисом на порту 11890";
            }

            return result;
        }
    }
}
