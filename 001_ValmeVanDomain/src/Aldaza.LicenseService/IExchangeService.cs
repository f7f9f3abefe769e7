/*
 * Declares the duplex WCF contract of the license service. It covers guard and invite data,
 * bookings, collector schedules and schools, Bellator and CHOP file uploads and downloads,
 * backups, the service version, and task start. Clients must hold a session. The service can push
 * log text back to the client through the one-way SendLogMessage callback.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Infrastructure;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Models.DTO;
using Ninject;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads;
using ValmeVan.Domain.Services.BinaryExchanges.Downloads;

namespace Aldaza.LicenseService
{
    /// <summary>
    /// WCF allows a callback contract only on a session-capable duplex binding. With
    /// SessionMode.Required, a binding that cannot carry a session is rejected when the service
    /// host opens.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IExchangeServiceCallback), SessionMode = SessionMode.Required)]
    public interface IExchangeService
    {
        [OperationContract]
        bool SendGuards(GuardsFromChopDTO data);

        [OperationContract]
        bool SendInviteForChop(InviteFromBellatorToChop invite);

        [OperationContract]
        List<BookingForOlrrControl> GetBookingsForOlrrControl(Guid uidUvd);

        [OperationContract]
        bool ConfirmOrCancelBooking(Guid bookingId, bool isConfirm, string comment, Guid olrrId);

        [OperationContract]
        BookingResultDTO MakeBooking(BookingFromChop booking);

        [OperationContract]
        List<Schedule> GetSchedulesFromCollector(string commisCode, string schoolCode, int year, int month, int chopNum);

        [OperationContract]
        List<School> GetSchoolsFromCollector(string commisCode, int chopNum);

        [OperationContract]
        bool DownloadBellatorToGuvd(string fileName, string databaseIp, UInt32 databasePort, ProgramTypes programType);

        [OperationContract]
        List<string> UploadBellatorToGuvd(List<Guid> uvds, string databaseIp, UInt32 databasePort, DateTime? termOfUse);

        [OperationContract]
        List<string> UploadPoliceDeptToBellator(List<Guid> uvds, string databaseIp, UInt32 databasePort, DateTime? termOfUse);

        [OperationContract]
        string UploadChop(Guid orgId, string databaseIp, UInt32 databasePort, ProgramTypes programType, UInt32 uploadType);

        [OperationContract]
        string GetBackupLogs(int lastDaysCount);

        [OperationContract]
        List<BackupInfo> GetAllBackups();

        [OperationContract]
        bool RestoreBackup(string backupName);

        /// <summary>
        /// ChopData is the type GetChopData returns for a file name, so a client can read it from a
        /// file first and pass it back here.
        /// </summary>
        [OperationContract]
        DownloadChopResult DownloadChop(string fileName, string databaseIp, UInt32 databasePort, ProgramTypes programType, Guid uidUvd, string login, ChopData data, Guid uidUlTo);

        [OperationContract]
        ChopData GetChopData(string fileName);

        [OperationContract]
        string GetServiceVersion();
        
        /// <summary>
        /// A void operation without IsOneWay is still request-reply, so the caller waits until the
        /// service returns.
        /// </summary>
        [OperationContract]
        void StartAllTasks();
    
        [OperationContract]
        bool DownloadExamResults(string fileName);
    }

    /// <summary>
    /// The client implements this interface. IsOneWay means the service sends the message without
    /// waiting for a reply, which is why the method must return void.
    /// </summary>
    public interface IExchangeServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void SendLogMessage(string msg);
    }
}
