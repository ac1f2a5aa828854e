namespace DBLayerV2Utilities.KioskMiddlewareService {
    using VEDataTypes;
    using VEDEXEngine;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="KioskMiddlewareService.IKioskService")]
    public interface IKioskService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/getMachineIDs", ReplyAction="http://tempuri.org/IKioskService/getMachineIDsResponse")]
        MiddlewareKioskProfile getMachineIDs(int clientID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/getMachineIDs", ReplyAction="http://tempuri.org/IKioskService/getMachineIDsResponse")]
        System.Threading.Tasks.Task<MiddlewareKioskProfile> getMachineIDsAsync(int clientID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/SetStreamwareData", ReplyAction="http://tempuri.org/IKioskService/SetStreamwareDataResponse")]
        bool SetStreamwareData(int ClientID, int SourceID, StreamwareMachine mach, string remoteServerID, string version, string newData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/SetStreamwareData", ReplyAction="http://tempuri.org/IKioskService/SetStreamwareDataResponse")]
        System.Threading.Tasks.Task<bool> SetStreamwareDataAsync(int ClientID, int SourceID, StreamwareMachine mach, string remoteServerID, string version, string newData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/PulseCheck", ReplyAction="http://tempuri.org/IKioskService/PulseCheckResponse")]
        int PulseCheck(int input);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/PulseCheck", ReplyAction="http://tempuri.org/IKioskService/PulseCheckResponse")]
        System.Threading.Tasks.Task<int> PulseCheckAsync(int input);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/GetMachines", ReplyAction="http://tempuri.org/IKioskService/GetMachinesResponse")]
        MiddlewareMachineList GetMachines(string KioskID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/GetMachines", ReplyAction="http://tempuri.org/IKioskService/GetMachinesResponse")]
        System.Threading.Tasks.Task<MiddlewareMachineList> GetMachinesAsync(string KioskID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/UploadVDI", ReplyAction="http://tempuri.org/IKioskService/UploadVDIResponse")]
        string UploadVDI(string transID, System.Collections.Generic.List<vdiDEXCollection> dexData, string kioskID, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/UploadVDI", ReplyAction="http://tempuri.org/IKioskService/UploadVDIResponse")]
        System.Threading.Tasks.Task<string> UploadVDIAsync(string transID, System.Collections.Generic.List<vdiDEXCollection> dexData, string kioskID, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/UploadSalesData", ReplyAction="http://tempuri.org/IKioskService/UploadSalesDataResponse")]
        string UploadSalesData(string transID, System.Collections.Generic.List<SalesRecords> salesData, System.Collections.Generic.List<vdiDEXCollection> dexData, string kioskID, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IKioskService/UploadSalesData", ReplyAction="http://tempuri.org/IKioskService/UploadSalesDataResponse")]
        System.Threading.Tasks.Task<string> UploadSalesDataAsync(string transID, System.Collections.Generic.List<SalesRecords> salesData, System.Collections.Generic.List<vdiDEXCollection> dexData, string kioskID, string version);
    }
}
