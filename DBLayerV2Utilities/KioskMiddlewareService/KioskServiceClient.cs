// Data contracts and client of the IKioskService contract in
// DBLayerV2Utilities.KioskMiddlewareService.cs, with the members that dlDexAccess uses.
namespace DBLayerV2Utilities.KioskMiddlewareService {
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using VEDEXEngine;
    
    [DataContract]
    public partial class MiddlewareKioskProfile {
    }
    
    [DataContract]
    public partial class StreamwareMachine {
    }
    
    [DataContract]
    public partial class MiddlewareMachineList {
        /// <summary>
        /// Members without an Order value are written in ordinal name order, with uppercase before
        /// lowercase, so Success comes before machines; renaming either property changes the
        /// element name the peer must use.
        /// </summary>
        [DataMember]
        public bool Success { get; set; }
        /// <summary>
        /// After deserialization this list is null when the response has no machines element, so a
        /// reader checks it before iterating.
        /// </summary>
        [DataMember]
        public List<KioskMachine> machines { get; set; }
    }
    
    [DataContract]
    public partial class KioskMachine {
        /// <summary>
        /// Wire order by ordinal name is MachineID, MachineName, Products, Telemeter_ID; MachineID
        /// is a string here but an int in VirtualVendingMachine, so copying it across needs a
        /// conversion.
        /// </summary>
        [DataMember]
        public string MachineID { get; set; }
        [DataMember]
        public string MachineName { get; set; }
        [DataMember]
        public string Telemeter_ID { get; set; }
        [DataMember]
        public List<KioskProduct> Products { get; set; }
    }
    
    [DataContract]
    public partial class KioskProduct {
        /// <summary>
        /// This wire KioskProduct is a separate type from KioskUI.Types.KioskProduct, which keeps
        /// its Barcodes in an array rather than a List.
        /// </summary>
        [DataMember]
        public int ProductID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Selection { get; set; }
        /// <summary>
        /// Price, TaxAmount and PriceWTax are each sent as set; nothing in this class derives one
        /// from the others.
        /// </summary>
        [DataMember]
        public double Price { get; set; }
        [DataMember]
        public double TaxAmount { get; set; }
        [DataMember]
        public double PriceWTax { get; set; }
        [DataMember]
        public List<string> Barcodes { get; set; }
    }
    
    [DataContract]
    public partial class SalesRecords {
        /// <summary>
        /// Wire order by ordinal name is Amount, KioskID, Sales, TransactionID, VMS_MachineID.
        /// </summary>
        [DataMember]
        public string KioskID { get; set; }
        [DataMember]
        public int TransactionID { get; set; }
        [DataMember]
        public string VMS_MachineID { get; set; }
        /// <summary>
        /// Amount is an int, while each ProductSale carries double UnitPrice and UnitTax; this
        /// class does not tie Amount to the sum of Sales.
        /// </summary>
        [DataMember]
        public int Amount { get; set; }
        [DataMember]
        public List<ProductSale> Sales { get; set; }
    }
    
    [DataContract]
    public partial class ProductSale {
        /// <summary>
        /// Uppercase names sort first, so the wire order is UnitPrice, UnitTax, productID,
        /// quantity.
        /// </summary>
        [DataMember]
        public int productID { get; set; }
        [DataMember]
        public int quantity { get; set; }
        [DataMember]
        public double UnitPrice { get; set; }
        [DataMember]
        public double UnitTax { get; set; }
    }
    
    public partial class KioskServiceClient : ClientBase<IKioskService>, IKioskService {
        
        /// <summary>
        /// The base parameterless constructor reads the client endpoint for IKioskService from the
        /// application's configuration, so exactly one endpoint for that contract must be
        /// configured.
        /// </summary>
        public KioskServiceClient() {
        }
        
        /// <summary>
        /// Each member forwards to the channel that ClientBase creates the first time Channel is
        /// read and then reuses, so all calls on one instance share it; once that channel faults,
        /// later calls on this instance fail and a new client is needed.
        /// </summary>
        public MiddlewareKioskProfile getMachineIDs(int clientID) {
            return base.Channel.getMachineIDs(clientID);
        }
        
        /// <summary>
        /// The channel's Task is returned without being awaited here, so the caller sees the result
        /// or any service fault when it awaits.
        /// </summary>
        public Task<MiddlewareKioskProfile> getMachineIDsAsync(int clientID) {
            return base.Channel.getMachineIDsAsync(clientID);
        }
        
        public bool SetStreamwareData(int ClientID, int SourceID, StreamwareMachine mach, string remoteServerID, string version, string newData) {
            return base.Channel.SetStreamwareData(ClientID, SourceID, mach, remoteServerID, version, newData);
        }
        
        public Task<bool> SetStreamwareDataAsync(int ClientID, int SourceID, StreamwareMachine mach, string remoteServerID, string version, string newData) {
            return base.Channel.SetStreamwareDataAsync(ClientID, SourceID, mach, remoteServerID, version, newData);
        }
        
        public int PulseCheck(int input) {
            return base.Channel.PulseCheck(input);
        }
        
        public Task<int> PulseCheckAsync(int input) {
            return base.Channel.PulseCheckAsync(input);
        }
        
        public MiddlewareMachineList GetMachines(string KioskID) {
            return base.Channel.GetMachines(KioskID);
        }
        
        public Task<MiddlewareMachineList> GetMachinesAsync(string KioskID) {
            return base.Channel.GetMachinesAsync(KioskID);
        }
        
        /// <summary>
        /// The dexData list reference is handed to the serializer unchanged; the proxy neither
        /// copies nor checks it.
        /// </summary>
        public string UploadVDI(string transID, List<vdiDEXCollection> dexData, string kioskID, string version) {
            return base.Channel.UploadVDI(transID, dexData, kioskID, version);
        }
        
        public Task<string> UploadVDIAsync(string transID, List<vdiDEXCollection> dexData, string kioskID, string version) {
            return base.Channel.UploadVDIAsync(transID, dexData, kioskID, version);
        }
        
        /// <summary>
        /// Sends salesData and dexData together in one message, under the same transID, kioskID and
        /// version parameters that UploadVDI takes.
        /// </summary>
        public string UploadSalesData(string transID, List<SalesRecords> salesData, List<vdiDEXCollection> dexData, string kioskID, string version) {
            return base.Channel.UploadSalesData(transID, salesData, dexData, kioskID, version);
        }
        
        public Task<string> UploadSalesDataAsync(string transID, List<SalesRecords> salesData, List<vdiDEXCollection> dexData, string kioskID, string version) {
            return base.Channel.UploadSalesDataAsync(transID, salesData, dexData, kioskID, version);
        }
    }
}
