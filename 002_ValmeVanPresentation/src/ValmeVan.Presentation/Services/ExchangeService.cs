/*
 * Client-side wrappers over the remote exchange service, reached over net.tcp at the database host
 * on port 11890. Every method builds a fresh duplex client, opens it, makes one call and closes
 * it, so no connection or state is shared between calls. Methods that take a logAction attach it
 * to the callback object before opening, which lets the server stream messages back during the
 * call. The download path adds local checks before the server call: fetching the package metadata,
 * comparing exchange protocol versions and asking which organization to load into.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.ExchangeServiceRef;

namespace ValmeVan.Presentation.Services
{
    internal class ExchangeService
    {
        public static string GetBackupLogs()
        {
            string backupLogs = "";
            // The callback here has no LogEmmited subscriber, so any messages the server pushes
            // during this call are discarded.
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(new ExchangeCallbackClient()))

            {Endpoint = {Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService")}};
            exchangeServiceClient.Open();
            Trace.WriteLine("ExchangeServiceClient Opened");
            // Requests the backup log text with the argument 30 as given, and passes the string
            // through unchanged.
            backupLogs = exchangeServiceClient.GetBackupLogs(30);
            exchangeServiceClient.Close();
            return backupLogs;
        }

        /// <summary>
        /// The result stays a default DownloadChopResult on each early exit: no package data, an
        /// incompatible protocol version, or no organization chosen.
        /// </summary>
        public static DownloadChopResult DownloadChop(string fileName, string databaseIp, uint databasePort, Action<string> logAction, Guid uidUvd, string login)
        {
            var result = new DownloadChopResult();
            var exchangeCallBack = new ExchangeCallbackClient();
            // Subscribed before Open so that messages sent back during any of the calls below
            // reach the caller.
            exchangeCallBack.LogEmmited += logAction;
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(exchangeCallBack));

            exchangeServiceClient.Endpoint.Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService");
            exchangeServiceClient.Open();

            Trace.WriteLine("ExchangeServiceClient Opened");

            // Fetches the package metadata first so it can be checked locally before the actual
            // load is requested.
            var chopData = exchangeServiceClient.GetChopData(fileName);
            if(chopData == null)
            {
                return result;
            }

            // Compares the package's exchange protocol version, as a string, with
            // BinaryExchange.ChopExchangeVersion. On a mismatch the explanation from
            // CompareExchangeVersions is logged and nothing is loaded.
            if (!VersionHelper.IsCompareExchangeVersionsOk(chopData.ExchangeProtocolVersion.ToString(), BinaryExchange.ChopExchangeVersion))
            {
                logAction(VersionHelper.CompareExchangeVersions(chopData.ExchangeProtocolVersion.ToString(), BinaryExchange.ChopExchangeVersion));
                return result;    
            }

            // Resolves the selection service from the injection kernel. A null guid from it is
            // treated as the user cancelling the load.
            var guid = InjectionKernelHelper.Get<SelectOrgServiceForDownload>().GetOrgForDownload(chopData, ProgramContext.ProgramType, logAction);
            if(!guid.HasValue)
            {
                logAction(Environment.NewLine + "Загрузка отменена" + Environment.NewLine);
                return result;     
            }

            // The fetched chopData and the chosen organization guid are sent along with the
            // database connection details, program type, uidUvd and login.
            result = exchangeServiceClient.DownloadChop(fileName, databaseIp, databasePort, ProgramContext.ProgramType, uidUvd, login, chopData, guid.Value);

            exchangeServiceClient.Close();
            exchangeCallBack.LogEmmited -= logAction;

            return result;
        }

        /// <summary>
        /// Same connection and logging setup as DownloadChop, but it skips fetching package data,
        /// the version check and the organization choice.
        /// </summary>
        public static DownloadChopResult DownloadChopNew(string fileName, string databaseIp, uint databasePort, Action<string> logAction, Guid uidUvd, string login)
        {
            DownloadChopResult result = new DownloadChopResult();
            var exchangeCallBack = new ExchangeCallbackClient();
            exchangeCallBack.LogEmmited += logAction;
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(exchangeCallBack));

            exchangeServiceClient.Endpoint.Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService");
            exchangeServiceClient.Open();

            Trace.WriteLine("ExchangeServiceClient Opened");


            // null and Guid.Empty take the place of the package metadata and organization id that
            // DownloadChop would supply.
            result = exchangeServiceClient.DownloadChop(fileName, databaseIp, databasePort, ProgramContext.ProgramType, uidUvd, login, null, Guid.Empty);

            exchangeServiceClient.Close();
            exchangeCallBack.LogEmmited -= logAction;

            return result;
        }

        /// <summary>
        /// Returns the server's boolean directly; false is only the initial value before the call.
        /// </summary>
        public static bool DownloadBellatorToGuvd(string fileName, string databaseIp, uint databasePort, Action<string> logAction)
        {
            var result = false;
            var exchangeCallBack = new ExchangeCallbackClient();
            exchangeCallBack.LogEmmited += logAction;
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(exchangeCallBack))
                                            {Endpoint = {Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService")}};

            exchangeServiceClient.Open();

            Trace.WriteLine("ExchangeServiceClient Opened");
            result= exchangeServiceClient.DownloadBellatorToGuvd(fileName, databaseIp, databasePort, ProgramContext.ProgramType);

            exchangeServiceClient.Close();
            exchangeCallBack.LogEmmited -= logAction;

            return result;
        }

        /// <summary>
        /// Returns nothing, so progress and outcome reach the caller only through logAction
        /// messages and exceptions.
        /// </summary>
        public static void UploadBellatorToGuvd(Guid[] lrrs, string databaseIp, uint databasePort, DateTime? termOfUse, Action<string> logAction)
        {
            var exchangeCallBack = new ExchangeCallbackClient();
            exchangeCallBack.LogEmmited += logAction;
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(exchangeCallBack));

            exchangeServiceClient.Endpoint.Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService");
            exchangeServiceClient.Open();

            Trace.WriteLine("ExchangeServiceClient Opened");

            // The program type picks the remote operation. An internal affairs organization uses
            // UploadPoliceDeptToBellator and any other type uses UploadBellatorToGuvd, both with
            // the same arguments.
            if (ProgramContext.ProgramType == ProgramTypes.OrganizationOfInternalAffairs)
            {
                exchangeServiceClient.UploadPoliceDeptToBellator(lrrs, databaseIp, databasePort, termOfUse);
            }
            else
            {
                exchangeServiceClient.UploadBellatorToGuvd(lrrs, databaseIp, databasePort, termOfUse);    
            }
            exchangeServiceClient.Close();
            exchangeCallBack.LogEmmited -= logAction;

        }

        /// <summary>
        /// Asks the server to process a file it already holds, identified by its name on the
        /// server, and returns the server's boolean.
        /// </summary>
        internal static bool DownloadExamResults(string fileNameOnServer)
        {
            var result = false;
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(new ExchangeCallbackClient())){Endpoint = { Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService") }};
            
            exchangeServiceClient.Open();
            result = exchangeServiceClient.DownloadExamResults(fileNameOnServer);
            exchangeServiceClient.Close();
            return result;
        }

        /// <summary>
        /// uploadType is forwarded as given together with the current ProgramContext.ProgramType,
        /// and the server's string result is returned unchanged.
        /// </summary>
        public static string UploadChop(Guid orgId, string databaseIp, uint databasePort, Action<string> logAction, uint uploadType)
        {
            var exchangeCallBack = new ExchangeCallbackClient();
            exchangeCallBack.LogEmmited += logAction;
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(exchangeCallBack))

                                            {Endpoint = {Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService")}};
            exchangeServiceClient.Open();

            Trace.WriteLine("ExchangeServiceClient Opened");
            var result = exchangeServiceClient.UploadChop(orgId, databaseIp, databasePort, ProgramContext.ProgramType, uploadType);

            exchangeServiceClient.Close();
            exchangeCallBack.LogEmmited -= logAction;
            return result;
        }

        /// <summary>
        /// The proxy's sequence is copied into a new list by ToList, which replaces the initial
        /// empty list.
        /// </summary>
        public static List<BackupInfo> GetAllBackups()
        {
            var result = new List<BackupInfo>();
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(new ExchangeCallbackClient())){Endpoint = { Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService")}};
            
            exchangeServiceClient.Open();  
            Trace.WriteLine("ExchangeServiceClient Opened");
            result = exchangeServiceClient.GetAllBackups().ToList();

            exchangeServiceClient.Close();
            return result;
        }

        /// <summary>
        /// Restores the named backup on the server and forwards its messages to logAction during
        /// the call.
        /// </summary>
        public static bool RestoreBackup(string backupName, Action<string> logAction)
        {
            var result = false;
            var exchangeCallBack = new ExchangeCallbackClient();
            exchangeCallBack.LogEmmited += logAction;
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(exchangeCallBack))

                                            {Endpoint = {Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService")}};
            exchangeServiceClient.Open();

            Trace.WriteLine("ExchangeServiceClient Opened");
            result = exchangeServiceClient.RestoreBackup(backupName);

            exchangeServiceClient.Close();
            exchangeCallBack.LogEmmited -= logAction;
            return result;
        }

        /// <summary>
        /// Called by the version check, which compares the result with the local program version.
        /// Connection failures propagate to that caller as exceptions.
        /// </summary>
        public static string GetServiceVersion()
        {
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(new ExchangeCallbackClient())){Endpoint = { Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService") }};
            
            exchangeServiceClient.Open();
            Trace.WriteLine("ExchangeServiceClient Opened");

            var result = exchangeServiceClient.GetServiceVersion();
            exchangeServiceClient.Close();
            return result;
        }

        /// <summary>
        /// Subscribes a no-op handler so callback messages from the server are accepted and then
        /// discarded.
        /// </summary>
        public static void StartAllTasks()
        {
            var exchangeCallBack = new ExchangeCallbackClient();
            exchangeCallBack.LogEmmited += m => { };
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(exchangeCallBack))
                                            {Endpoint = {Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService")}};
            exchangeServiceClient.Open();
            Trace.WriteLine("ExchangeServiceClient Opened");

            // Tells the service to start its tasks. Nothing comes back, so any failure surfaces
            // only as an exception.
            exchangeServiceClient.StartAllTasks();
            exchangeServiceClient.Close();

            return;
        }

        #region Гкуй-горуй пакет

        /// <summary>
        /// The calls in this region pass a DTO or query parameters straight through and return the
        /// server's answer. None of them registers a log handler, and list results are copied with
        /// ToList.
        /// </summary>
        public static bool SendInviteForChop(InviteFromBellatorToChop invite)
        {
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(new ExchangeCallbackClient())) {Endpoint = {Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService")}};
            exchangeServiceClient.Open();
            Trace.WriteLine("ExchangeServiceClient Opened");
            var result = exchangeServiceClient.SendInviteForChop(invite);
            exchangeServiceClient.Close();
            return result;
        }

        public static BookingResultDTO MakeBooking(BookingFromChop booking)
        {
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(new ExchangeCallbackClient())) {Endpoint = {Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService")}};
            exchangeServiceClient.Open();
            Trace.WriteLine("ExchangeServiceClient Opened");
            // Returns the service's BookingResultDTO for the booking as is.
            var result = exchangeServiceClient.MakeBooking(booking);
            exchangeServiceClient.Close();
            return result;
        }

        public static bool SendGuards(GuardsFromChopDTO data)
        {
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(new ExchangeCallbackClient())) { Endpoint = { Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService") } };
            exchangeServiceClient.Open();
            Trace.WriteLine("ExchangeServiceClient Opened");
            var result = exchangeServiceClient.SendGuards(data);
            exchangeServiceClient.Close();
            return result;
        }

        public static List<Schedule> GetSchedulesFromCollector(string commisCode, string schoolCode, int year, int month, int chopNum)
        {
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(new ExchangeCallbackClient())) { Endpoint = { Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService") } };
            exchangeServiceClient.Open();
            Trace.WriteLine("ExchangeServiceClient Opened");
            var result = exchangeServiceClient.GetSchedulesFromCollector(commisCode, schoolCode, year, month, chopNum).ToList();
            exchangeServiceClient.Close();
            return result;
        }

        public static List<School> GetSchoolsFromCollector(string commisCode, int chopNum)
        {
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(new ExchangeCallbackClient())) { Endpoint = { Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService") } };
            exchangeServiceClient.Open();
            Trace.WriteLine("ExchangeServiceClient Opened");
            var result = exchangeServiceClient.GetSchoolsFromCollector(commisCode, chopNum).ToList();
            exchangeServiceClient.Close();
            return result;
        }

        public static List<BookingForOlrrControl> GetBookingsForOlrrControl(Guid uidUvd)
        {
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(new ExchangeCallbackClient())) { Endpoint = { Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService") } };
            exchangeServiceClient.Open();
            Trace.WriteLine("ExchangeServiceClient Opened");
            var result = exchangeServiceClient.GetBookingsForOlrrControl(uidUvd).ToList();
            exchangeServiceClient.Close();
            return result;
        }

        /// <summary>
        /// isConfirm selects between confirming and cancelling the same booking; comment and uidUl
        /// are passed along unchanged.
        /// </summary>
        public static bool ConfirmOrCancelBooking(Guid bookingId, bool isConfirm, string comment, Guid uidUl)
        {
            var exchangeServiceClient = new ExchangeServiceClient(new InstanceContext(new ExchangeCallbackClient())) { Endpoint = { Address = new EndpointAddress("net.tcp://" + DatabaseHelper.DbAddress + ":11890/ExchangeService") } };
            exchangeServiceClient.Open();
            Trace.WriteLine("ExchangeServiceClient Opened");
            var result = exchangeServiceClient.ConfirmOrCancelBooking(bookingId, isConfirm, comment, uidUl);
            exchangeServiceClient.Close();
            return result;
        }
        #endregion
    }
}
