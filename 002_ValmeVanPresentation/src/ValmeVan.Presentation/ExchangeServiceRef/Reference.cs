namespace ValmeVan.Presentation.ExchangeServiceRef {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ExchangeServiceRef.IExchangeService", CallbackContract=typeof(ValmeVan.Presentation.ExchangeServiceRef.IExchangeServiceCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IExchangeService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/SendGuards", ReplyAction="http://tempuri.org/IExchangeService/SendGuardsResponse")]
        bool SendGuards(ValmeVan.Domain.Models.DTO.GuardsFromChopDTO data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/SendInviteForChop", ReplyAction="http://tempuri.org/IExchangeService/SendInviteForChopResponse")]
        bool SendInviteForChop(ValmeVan.Domain.Models.DTO.InviteFromBellatorToChop invite);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/GetBookingsForOlrrControl", ReplyAction="http://tempuri.org/IExchangeService/GetBookingsForOlrrControlResponse")]
        ValmeVan.Domain.Models.DTO.BookingForOlrrControl[] GetBookingsForOlrrControl(System.Guid uidUvd);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/ConfirmOrCancelBooking", ReplyAction="http://tempuri.org/IExchangeService/ConfirmOrCancelBookingResponse")]
        bool ConfirmOrCancelBooking(System.Guid bookingId, bool isConfirm, string comment, System.Guid olrrId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/MakeBooking", ReplyAction="http://tempuri.org/IExchangeService/MakeBookingResponse")]
        ValmeVan.Domain.Models.DTO.BookingResultDTO MakeBooking(ValmeVan.Domain.Models.DTO.BookingFromChop booking);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/GetSchedulesFromCollector", ReplyAction="http://tempuri.org/IExchangeService/GetSchedulesFromCollectorResponse")]
        ValmeVan.Domain.Models.DTO.Schedule[] GetSchedulesFromCollector(string commisCode, string schoolCode, int year, int month, int chopNum);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/GetSchoolsFromCollector", ReplyAction="http://tempuri.org/IExchangeService/GetSchoolsFromCollectorResponse")]
        ValmeVan.Domain.Models.DTO.School[] GetSchoolsFromCollector(string commisCode, int chopNum);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/DownloadBellatorToGuvd", ReplyAction="http://tempuri.org/IExchangeService/DownloadBellatorToGuvdResponse")]
        bool DownloadBellatorToGuvd(string fileName, string databaseIp, uint databasePort, ValmeVan.Domain.Models.Enums.ProgramTypes programType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/UploadBellatorToGuvd", ReplyAction="http://tempuri.org/IExchangeService/UploadBellatorToGuvdResponse")]
        string[] UploadBellatorToGuvd(System.Guid[] uvds, string databaseIp, uint databasePort, System.Nullable<System.DateTime> termOfUse);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/UploadPoliceDeptToBellator", ReplyAction="http://tempuri.org/IExchangeService/UploadPoliceDeptToBellatorResponse")]
        string[] UploadPoliceDeptToBellator(System.Guid[] uvds, string databaseIp, uint databasePort, System.Nullable<System.DateTime> termOfUse);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/UploadChop", ReplyAction="http://tempuri.org/IExchangeService/UploadChopResponse")]
        string UploadChop(System.Guid orgId, string databaseIp, uint databasePort, ValmeVan.Domain.Models.Enums.ProgramTypes programType, uint uploadType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/GetBackupLogs", ReplyAction="http://tempuri.org/IExchangeService/GetBackupLogsResponse")]
        string GetBackupLogs(int lastDaysCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/GetAllBackups", ReplyAction="http://tempuri.org/IExchangeService/GetAllBackupsResponse")]
        ValmeVan.Domain.Models.BackupInfo[] GetAllBackups();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/RestoreBackup", ReplyAction="http://tempuri.org/IExchangeService/RestoreBackupResponse")]
        bool RestoreBackup(string backupName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/DownloadChop", ReplyAction="http://tempuri.org/IExchangeService/DownloadChopResponse")]
        ValmeVan.Domain.Models.DownloadChopResult DownloadChop(string fileName, string databaseIp, uint databasePort, ValmeVan.Domain.Models.Enums.ProgramTypes programType, System.Guid uidUvd, string login, ValmeVan.Domain.Models.ChopData data, System.Guid uidUlTo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/GetChopData", ReplyAction="http://tempuri.org/IExchangeService/GetChopDataResponse")]
        ValmeVan.Domain.Models.ChopData GetChopData(string fileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/GetServiceVersion", ReplyAction="http://tempuri.org/IExchangeService/GetServiceVersionResponse")]
        string GetServiceVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/StartAllTasks", ReplyAction="http://tempuri.org/IExchangeService/StartAllTasksResponse")]
        void StartAllTasks();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IExchangeService/DownloadExamResults", ReplyAction="http://tempuri.org/IExchangeService/DownloadExamResultsResponse")]
        bool DownloadExamResults(string fileName);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IExchangeServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IExchangeService/SendLogMessage")]
        void SendLogMessage(string msg);
    }
}
