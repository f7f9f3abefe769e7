namespace ValmeVan.Presentation.LicenseServiceRef {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IWcfLicenseServiceChannel : ValmeVan.Presentation.LicenseServiceRef.IWcfLicenseService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class WcfLicenseServiceClient : System.ServiceModel.ClientBase<ValmeVan.Presentation.LicenseServiceRef.IWcfLicenseService>, ValmeVan.Presentation.LicenseServiceRef.IWcfLicenseService {
        
        public WcfLicenseServiceClient() {
        }
        
        public WcfLicenseServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WcfLicenseServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WcfLicenseServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WcfLicenseServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void ShutdownServerOnUpdateLicense() {
            base.Channel.ShutdownServerOnUpdateLicense();
        }
        
        public bool IsChopOrBellatorHaveAccessToCloud(string webApiClientId, ValmeVan.Presentation.LicenseServiceRef.ProgramTypes programType) {
            return base.Channel.IsChopOrBellatorHaveAccessToCloud(webApiClientId, programType);
        }
        
        public string GetFingerPrint(System.Guid clientGuid) {
            return base.Channel.GetFingerPrint(clientGuid);
        }
        
        public void SaveLicenseFile(string license, bool isRegionalDb) {
            base.Channel.SaveLicenseFile(license, isRegionalDb);
        }
        
        public string GetLicenseFileText(bool isRegionalDb) {
            return base.Channel.GetLicenseFileText(isRegionalDb);
        }
    }
}
