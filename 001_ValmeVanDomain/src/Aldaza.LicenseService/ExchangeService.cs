using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.BinaryExchanges.ExchangeFileTypes;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads.Chop;

namespace Aldaza.LicenseService
{
    /// <summary>
    /// Служба обмена: загрузка и выгрузка файлов обмена, результаты экзаменов, резервные копии, задачи, сборщик (портал).
    /// Ход работы передаётся клиенту через обратный вызов SendLogMessage
    /// </summary>
    public class ExchangeService : IExchangeService, IWcfLicenseService, IFileService
    {
        private Action<string> GetLogAction()
        {
            var callback = OperationContext.Current.GetCallbackChannel<IExchangeServiceCallback>();
            return msg =>
            {
                Logger.WriteLog(msg, "");
                try
                {
                    callback.SendLogMessage(msg);
                }
                catch (Exception ex)
                {
                    Logger.WriteLog(ex.Message, "Error");
                }
            };
        }

        private static string GetServerFilePath(string fileName)
        {
            return Path.Combine(PathHelper.GetServerUploadsDir(), fileName);
        }

        #region Сборщик (портал)

        public bool SendGuards(GuardsFromChopDTO data)
        {
            return new WebApiClient(ProgrKindEnum.Chop, data.ChopNum.ToString())
                .PostData<GuardsFromChopDTO, bool>("api/Chop/SendGuards", data);
        }

        public bool SendInviteForChop(InviteFromBellatorToChop invite)
        {
            return InjectionKernelHelper.Get<ExamBookingService>().SendInviteForChop(invite);
        }

        public List<BookingForOlrrControl> GetBookingsForOlrrControl(Guid uidUvd)
        {
            return InjectionKernelHelper.Get<ExamBookingService>().GetBookingsForOlrrControl(uidUvd);
        }

        public bool ConfirmOrCancelBooking(Guid bookingId, bool isConfirm, string comment, Guid olrrId)
        {
            return InjectionKernelHelper.Get<ExamBookingService>().ConfirmOrCancelBooking(bookingId, isConfirm, comment, olrrId);
        }

        public BookingResultDTO MakeBooking(BookingFromChop booking)
        {
            return InjectionKernelHelper.Get<ExamBookingService>().MakeBooking(booking);
        }

        public List<Schedule> GetSchedulesFromCollector(string commisCode, string schoolCode, int year, int month, int chopNum)
        {
            return InjectionKernelHelper.Get<ExamBookingService>().GetSchedulesFromCollector(commisCode, schoolCode, year, month, chopNum);
        }

        public List<School> GetSchoolsFromCollector(string commisCode, int chopNum)
        {
            return InjectionKernelHelper.Get<ExamBookingService>().GetSchoolsFromCollector(commisCode, chopNum);
        }

        #endregion

        #region Обмен файлами

        public bool DownloadBellatorToGuvd(string fileName, string databaseIp, uint databasePort, ProgramTypes programType)
        {
            DatabaseHelper.ChangeDbSettings(databaseIp, databasePort);
            return InjectionKernelHelper.Get<BinaryExchange>().DownloadBellatorToGuvd(GetServerFilePath(fileName), GetLogAction(), programType);
        }

        public List<string> UploadBellatorToGuvd(List<Guid> uvds, string databaseIp, uint databasePort, DateTime? termOfUse)
        {
            DatabaseHelper.ChangeDbSettings(databaseIp, databasePort);
            return InjectionKernelHelper.Get<BinaryExchange>().UploadBellatorToGuvd(uvds, GetLogAction(), termOfUse, false);
        }

        public List<string> UploadPoliceDeptToBellator(List<Guid> uvds, string databaseIp, uint databasePort, DateTime? termOfUse)
        {
            DatabaseHelper.ChangeDbSettings(databaseIp, databasePort);
            return InjectionKernelHelper.Get<BinaryExchange>().UploadBellatorToGuvd(uvds, GetLogAction(), termOfUse, true);
        }

        /// <summary>
        /// Выгрузка организации: ЧОП - в ЛРР (.4op); ЛРР - в ЧОП, uploadType 0 - полная, иначе - изменения
        /// </summary>
        public string UploadChop(Guid orgId, string databaseIp, uint databasePort, ProgramTypes programType, uint uploadType)
        {
            DatabaseHelper.ChangeDbSettings(databaseIp, databasePort);
            if (programType == ProgramTypes.Chop)
                return InjectionKernelHelper.Get<IUploadChopAnywhere>().Upload(orgId, GetLogAction(), programType);
            var uploader = InjectionKernelHelper.Get<Bellator2ChopUploader>();
            return uploadType == 0 ? uploader.Upload(orgId, GetLogAction()) : uploader.UploadChanges(orgId, GetLogAction());
        }

        public DownloadChopResult DownloadChop(string fileName, string databaseIp, uint databasePort, ProgramTypes programType, Guid uidUvd, string login, ChopData data, Guid uidUlTo)
        {
            DatabaseHelper.ChangeDbSettings(databaseIp, databasePort);
            return InjectionKernelHelper.Get<ChopDownloader>().Download(GetServerFilePath(fileName), GetLogAction(), programType, uidUvd, login, data, uidUlTo);
        }

        public ChopData GetChopData(string fileName)
        {
            return InjectionKernelHelper.Get<ChopDownloader>().GetChopData(GetServerFilePath(fileName), GetLogAction());
        }

        public bool DownloadExamResults(string fileName)
        {
            try
            {
                InjectionKernelHelper.Get<ExamResultsProcessor>().LoadResultsFromFile(GetServerFilePath(fileName));
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.ToString(), "Error");
                return false;
            }
        }

        #endregion

        #region Резервные копии

        public string GetBackupLogs(int lastDaysCount)
        {
            return new BackupService().GetBackupLogs(lastDaysCount);
        }

        public List<BackupInfo> GetAllBackups()
        {
            return new BackupService().GetAllBackups();
        }

        public bool RestoreBackup(string backupName)
        {
            return new BackupService().RestoreBackup(backupName, GetLogAction());
        }

        #endregion

        public string GetServiceVersion()
        {
            return AssemblyHelper.GetProgramVersion();
        }

        public void StartAllTasks()
        {
            AldazaLicenseServiceCore.StartAllTasksForce();
        }

        #region Службы лицензий и файлов на том же порту (под Mono две ServiceHost на одном порту не открываются)

        public void ShutdownServerOnUpdateLicense() { new WcfLicenseService().ShutdownServerOnUpdateLicense(); }

        public bool IsChopOrBellatorHaveAccessToCloud(string webApiClientId, ProgramTypes programType) { return new WcfLicenseService().IsChopOrBellatorHaveAccessToCloud(webApiClientId, programType); }

        public string GetFingerPrint(Guid clientGuid) { return new WcfLicenseService().GetFingerPrint(clientGuid); }

        public void SaveLicenseFile(string license, bool isRegionalDb) { new WcfLicenseService().SaveLicenseFile(license, isRegionalDb); }

        public string GetLicenseFileText(bool isRegionalDb) { return new WcfLicenseService().GetLicenseFileText(isRegionalDb); }

        public void UploadFile(RemoteFileInfo request) { new FileService().UploadFile(request); }

        public RemoteFileInfo DownloadFile(DownloadRequest request) { return new FileService().DownloadFile(request); }

        public void DeleteFile(string fileName) { new FileService().DeleteFile(fileName); }

        #endregion
    }
}
