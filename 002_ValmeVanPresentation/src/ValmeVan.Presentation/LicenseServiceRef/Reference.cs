namespace ValmeVan.Presentation.LicenseServiceRef {
    
    
    /// <summary>
    /// Опредеятет типы клиентов программы
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProgramTypes", Namespace="http://schemas.datacontract.org/2004/07/ValmeVan.Domain.EntitiesSystem")]
    public enum ProgramTypes : byte {
        
        /// <summary>
        /// ОЛРР
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Bellator = 0,
        
        /// <summary>
        /// ЧОП
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Chop = 1,
        
        /// <summary>
        /// Выпуск лицензий
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Licenses = 2,
        
        /// <summary>
        /// Кнопка тревожной сигнализации
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PoliceDepartment = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LicenseServiceRef.IWcfLicenseService")]
    public interface IWcfLicenseService {
        
        /// <summary>
        /// Выключает серверное приложение (только так можно обновить dll файлы)
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWcfLicenseService/ShutdownServerOnUpdateLicense", ReplyAction="http://tempuri.org/IWcfLicenseService/ShutdownServerOnUpdateLicenseResponse")]
        void ShutdownServerOnUpdateLicense();
        
        /// <summary>
        /// Есть ли доступ к облаку
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWcfLicenseService/IsChopOrBellatorHaveAccessToCloud", ReplyAction="http://tempuri.org/IWcfLicenseService/IsChopOrBellatorHaveAccessToCloudResponse")]
        bool IsChopOrBellatorHaveAccessToCloud(string webApiClientId, ValmeVan.Presentation.LicenseServiceRef.ProgramTypes programType);
        
        /// <summary>
        /// Получить цифровой отпечаток
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWcfLicenseService/GetFingerPrint", ReplyAction="http://tempuri.org/IWcfLicenseService/GetFingerPrintResponse")]
        string GetFingerPrint(System.Guid clientGuid);
        
        /// <summary>
        /// Используется только для выпуска лицензий, и только в случае 
        /// когда невозможно выполнить файловые операции на клиенте 
        /// (например в случае когда файл лицензии лежит на сетевом ресурсе)
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWcfLicenseService/SaveLicenseFile", ReplyAction="http://tempuri.org/IWcfLicenseService/SaveLicenseFileResponse")]
        void SaveLicenseFile(string license, bool isRegionalDb);
        
        /// <summary>
        /// Используется только для выпуска лицензий, и только в случае 
        /// когда невозможно выполнить файловые операции на клиенте
        /// (например в случае когда файл лицензии лежит на сетевом ресурсе)
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWcfLicenseService/GetLicenseFileText", ReplyAction="http://tempuri.org/IWcfLicenseService/GetLicenseFileTextResponse")]
        string GetLicenseFileText(bool isRegionalDb);
    }
}
