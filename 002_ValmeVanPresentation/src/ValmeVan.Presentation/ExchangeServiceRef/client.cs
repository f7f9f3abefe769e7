namespace ValmeVan.Presentation.ExchangeServiceRef {
    using ValmeVan.Presentation.ExchangeServiceRef;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ExchangeServiceClient : System.ServiceModel.DuplexClientBase<IExchangeService>, IExchangeService {
        
        public ExchangeServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public ExchangeServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public ExchangeServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public ExchangeServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public ExchangeServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public bool SendGuards(ValmeVan.Domain.Models.DTO.GuardsFromChopDTO data) {
            return base.Channel.SendGuards(data);
        }
        
        public bool SendInviteForChop(ValmeVan.Domain.Models.DTO.InviteFromBellatorToChop invite) {
            return base.Channel.SendInviteForChop(invite);
        }
        
        public ValmeVan.Domain.Models.DTO.BookingForOlrrControl[] GetBookingsForOlrrControl(System.Guid uidUvd) {
            return base.Channel.GetBookingsForOlrrControl(uidUvd);
        }
        
        public bool ConfirmOrCancelBooking(System.Guid bookingId, bool isConfirm, string comment, System.Guid olrrId) {
            return base.Channel.ConfirmOrCancelBooking(bookingId, isConfirm, comment, olrrId);
        }
        
        public ValmeVan.Domain.Models.DTO.BookingResultDTO MakeBooking(ValmeVan.Domain.Models.DTO.BookingFromChop booking) {
            return base.Channel.MakeBooking(booking);
        }
        
        public ValmeVan.Domain.Models.DTO.Schedule[] GetSchedulesFromCollector(string commisCode, string schoolCode, int year, int month, int chopNum) {
            return base.Channel.GetSchedulesFromCollector(commisCode, schoolCode, year, month, chopNum);
        }
        
        public ValmeVan.Domain.Models.DTO.School[] GetSchoolsFromCollector(string commisCode, int chopNum) {
            return base.Channel.GetSchoolsFromCollector(commisCode, chopNum);
        }
        
        public bool DownloadBellatorToGuvd(string fileName, string databaseIp, uint databasePort, ValmeVan.Domain.Models.Enums.ProgramTypes programType) {
            return base.Channel.DownloadBellatorToGuvd(fileName, databaseIp, databasePort, programType);
        }
        
        public string[] UploadBellatorToGuvd(System.Guid[] uvds, string databaseIp, uint databasePort, System.Nullable<System.DateTime> termOfUse) {
            return base.Channel.UploadBellatorToGuvd(uvds, databaseIp, databasePort, termOfUse);
        }
        
        public string[] UploadPoliceDeptToBellator(System.Guid[] uvds, string databaseIp, uint databasePort, System.Nullable<System.DateTime> termOfUse) {
            return base.Channel.UploadPoliceDeptToBellator(uvds, databaseIp, databasePort, termOfUse);
        }
        
        public string UploadChop(System.Guid orgId, string databaseIp, uint databasePort, ValmeVan.Domain.Models.Enums.ProgramTypes programType, uint uploadType) {
            return base.Channel.UploadChop(orgId, databaseIp, databasePort, programType, uploadType);
        }
        
        public string GetBackupLogs(int lastDaysCount) {
            return base.Channel.GetBackupLogs(lastDaysCount);
        }
        
        public ValmeVan.Domain.Models.BackupInfo[] GetAllBackups() {
            return base.Channel.GetAllBackups();
        }
        
        public bool RestoreBackup(string backupName) {
            return base.Channel.RestoreBackup(backupName);
        }
        
        public ValmeVan.Domain.Models.DownloadChopResult DownloadChop(string fileName, string databaseIp, uint databasePort, ValmeVan.Domain.Models.Enums.ProgramTypes programType, System.Guid uidUvd, string login, ValmeVan.Domain.Models.ChopData data, System.Guid uidUlTo) {
            return base.Channel.DownloadChop(fileName, databaseIp, databasePort, programType, uidUvd, login, data, uidUlTo);
        }
        
        public ValmeVan.Domain.Models.ChopData GetChopData(string fileName) {
            return base.Channel.GetChopData(fileName);
        }
        
        public string GetServiceVersion() {
            return base.Channel.GetServiceVersion();
        }
        
        public void StartAllTasks() {
            base.Channel.StartAllTasks();
        }
        
        public bool DownloadExamResults(string fileName) {
            return base.Channel.DownloadExamResults(fileName);
        }
    }
}
