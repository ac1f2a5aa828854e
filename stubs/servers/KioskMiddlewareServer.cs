// Stand-in for the kiosk middleware service (IKioskService), a server of the kiosk's operator that
// cannot be had here. It answers GetMachines from a machines file (JSON: a list of kiosks, each
// with its KioskID and Machines, as the KioskMachine and KioskProduct contracts name them), and
// stores what UploadSalesData and UploadVDI send as JSON files in a folder, answering with what it
// stored. It serves no other operation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Text;
using DBLayerV2Utilities.KioskMiddlewareService;
using VEDEXEngine;

namespace Stubs.Servers
{
    [ServiceContract(Name = "IKioskService")]
    public interface IKioskServer
    {
        [OperationContract(Action = "http://tempuri.org/IKioskService/GetMachines", ReplyAction = "http://tempuri.org/IKioskService/GetMachinesResponse")]
        MiddlewareMachineList GetMachines(string KioskID);

        [OperationContract(Action = "http://tempuri.org/IKioskService/UploadVDI", ReplyAction = "http://tempuri.org/IKioskService/UploadVDIResponse")]
        string UploadVDI(string transID, List<vdiDEXCollection> dexData, string kioskID, string version);

        [OperationContract(Action = "http://tempuri.org/IKioskService/UploadSalesData", ReplyAction = "http://tempuri.org/IKioskService/UploadSalesDataResponse")]
        string UploadSalesData(string transID, List<SalesRecords> salesData, List<vdiDEXCollection> dexData, string kioskID, string version);
    }

    [DataContract]
    public class Kiosk
    {
        [DataMember]
        public string KioskID { get; set; }
        [DataMember]
        public List<KioskMachine> Machines { get; set; }
    }

    [DataContract]
    public class Upload
    {
        [DataMember(Order = 0)]
        public string TransID { get; set; }
        [DataMember(Order = 1)]
        public string KioskID { get; set; }
        [DataMember(Order = 2)]
        public string Version { get; set; }
        [DataMember(Order = 3)]
        public List<SalesRecords> Sales { get; set; }
        [DataMember(Order = 4)]
        public List<vdiDEXCollection> Dex { get; set; }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class KioskMiddlewareServer : IKioskServer
    {
        private readonly string machinesFile;
        private readonly string storeFolder;

        public KioskMiddlewareServer(string machinesFile, string storeFolder)
        {
            this.machinesFile = machinesFile;
            this.storeFolder = storeFolder;
            Directory.CreateDirectory(storeFolder);
        }

        public MiddlewareMachineList GetMachines(string KioskID)
        {
            List<Kiosk> kiosks;
            using (var file = File.OpenRead(machinesFile))
                kiosks = (List<Kiosk>)new DataContractJsonSerializer(typeof(List<Kiosk>)).ReadObject(file);
            var kiosk = kiosks.FirstOrDefault(k => k.KioskID == KioskID);
            return new MiddlewareMachineList { Success = kiosk != null, machines = kiosk == null ? new List<KioskMachine>() : kiosk.Machines };
        }

        public string UploadVDI(string transID, List<vdiDEXCollection> dexData, string kioskID, string version)
        {
            return Store("vdi", new Upload { TransID = transID, KioskID = kioskID, Version = version, Dex = dexData });
        }

        public string UploadSalesData(string transID, List<SalesRecords> salesData, List<vdiDEXCollection> dexData, string kioskID, string version)
        {
            return Store("sales", new Upload { TransID = transID, KioskID = kioskID, Version = version, Sales = salesData, Dex = dexData });
        }

        // Writes the upload to <kind>-<transID>.json in the store folder and answers with that text.
        private string Store(string kind, Upload upload)
        {
            var json = new MemoryStream();
            new DataContractJsonSerializer(typeof(Upload)).WriteObject(json, upload);
            string text = Encoding.UTF8.GetString(json.ToArray());
            File.WriteAllText(Path.Combine(storeFolder, kind + "-" + upload.TransID + ".json"), text);
            return text;
        }
    }
}
