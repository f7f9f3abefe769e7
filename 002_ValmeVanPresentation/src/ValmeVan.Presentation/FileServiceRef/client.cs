namespace ValmeVan.Presentation.FileServiceRef {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoteFileInfo", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class RemoteFileInfo {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/", MustUnderstand=true)]
        public string FileName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/", MustUnderstand=true)]
        public long Length;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/", MustUnderstand=true)]
        public string FileGuid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public System.IO.Stream FileByteStream;
        
        public RemoteFileInfo() {
        }
        
        public RemoteFileInfo(string FileName, long Length, string FileGuid, System.IO.Stream FileByteStream) {
            this.FileName = FileName;
            this.Length = Length;
            this.FileGuid = FileGuid;
            this.FileByteStream = FileByteStream;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UploadFileResponse {
        
        public UploadFileResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DownloadRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class DownloadRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string FileName;
        
        public DownloadRequest() {
        }
        
        public DownloadRequest(string FileName) {
            this.FileName = FileName;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IFileServiceChannel : ValmeVan.Presentation.FileServiceRef.IFileService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class FileServiceClient : System.ServiceModel.ClientBase<ValmeVan.Presentation.FileServiceRef.IFileService>, ValmeVan.Presentation.FileServiceRef.IFileService {
        
        public FileServiceClient() {
        }
        
        public FileServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public FileServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public FileServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public FileServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValmeVan.Presentation.FileServiceRef.UploadFileResponse ValmeVan.Presentation.FileServiceRef.IFileService.UploadFile(ValmeVan.Presentation.FileServiceRef.RemoteFileInfo request) {
            return base.Channel.UploadFile(request);
        }
        
        public void UploadFile(string FileName, long Length, string FileGuid, System.IO.Stream FileByteStream) {
            ValmeVan.Presentation.FileServiceRef.RemoteFileInfo inValue = new ValmeVan.Presentation.FileServiceRef.RemoteFileInfo();
            inValue.FileName = FileName;
            inValue.Length = Length;
            inValue.FileGuid = FileGuid;
            inValue.FileByteStream = FileByteStream;
            ValmeVan.Presentation.FileServiceRef.UploadFileResponse retVal = ((ValmeVan.Presentation.FileServiceRef.IFileService)(this)).UploadFile(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValmeVan.Presentation.FileServiceRef.RemoteFileInfo ValmeVan.Presentation.FileServiceRef.IFileService.DownloadFile(ValmeVan.Presentation.FileServiceRef.DownloadRequest request) {
            return base.Channel.DownloadFile(request);
        }
        
        public long DownloadFile(ref string FileName, out string FileGuid, out System.IO.Stream FileByteStream) {
            ValmeVan.Presentation.FileServiceRef.DownloadRequest inValue = new ValmeVan.Presentation.FileServiceRef.DownloadRequest();
            inValue.FileName = FileName;
            ValmeVan.Presentation.FileServiceRef.RemoteFileInfo retVal = ((ValmeVan.Presentation.FileServiceRef.IFileService)(this)).DownloadFile(inValue);
            FileName = retVal.FileName;
            FileGuid = retVal.FileGuid;
            FileByteStream = retVal.FileByteStream;
            return retVal.Length;
        }
        
        public void DeleteFile(string fileName) {
            base.Channel.DeleteFile(fileName);
        }
    }
}
