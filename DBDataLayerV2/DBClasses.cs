/*
 * Entity classes that map vending-machine data onto database tables through the Table attribute:
 * machines, their products with barcodes and categories, temperature settings, hardware details,
 * service credentials, logs, options, sales and DEX events. Several classes keep a foreign-key
 * property beside a navigation property, and the navigation's setter copies the related object's
 * ID into that key. The key is set only at assignment time and does not follow later ID changes.
 * The virtual navigation properties can be overridden by Entity Framework proxies for lazy
 * loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace DBDataLayerV2
{
    //Virtual Machine
    [Table("tblVirtualMachines")]
    public class tblVirtualMachines_VirtualMachine
    {
        public int VirtualMachineID { get; set; }
        public string Name { get; set; }
        public string TelemeterID { get; set; }
        public string AssetID { get; set; }
        /// <summary>
        /// LastDEX is not nullable, so it reads as DateTime.MinValue until it is set.
        /// </summary>
        public DateTime LastDEX { get; set; }
        
        /// <summary>
        /// Products is the one-to-many side of tblProduct_Product.VM, and Temperature is the
        /// one-to-one side of tblTempertura_Temperatura.VM.
        /// </summary>
        public virtual ICollection<tblProduct_Product> Products { get; set; }
        public virtual tblTempertura_Temperatura Temperature { get; set; }

        public tblVirtualMachines_VirtualMachine()
        {
            // Starting with an empty list lets callers Add products to a new machine without a
            // null check; Temperature is left null until it is assigned.
            this.Products = new List<tblProduct_Product>();
        }
    }

    //Temperatura (Temperature)
    [Table("tblTemperatura")]
    public class tblTempertura_Temperatura
    {
        /// <summary>
        /// The settings row carries its machine's VirtualMachineID instead of an ID of its own, so
        /// there is at most one row per machine through the VM navigation.
        /// </summary>
        public int VirtualMachineID { get; set; }
        public virtual tblVirtualMachines_VirtualMachine VM { get; set; }
        public int WarningDuration { get; set; }
        public int MaxTempWarning { get; set; }
        public int MaxTempShutdown { get; set; }
        public bool MachineShutdown { get; set; }
        public bool TemperatureControlEnabled { get; set; }
        public int? TempSensorID { get; set; }

        /// <summary>
        /// These defaults differ from the Temperature DTO, whose parameterless constructor uses 0
        /// for every number and 0 for the sensor ID.
        /// </summary>
        public tblTempertura_Temperatura()
        {
            WarningDuration = 30;               //Default 30 secs
            MaxTempWarning = 1024;              //Default 1024
            MaxTempShutdown = 4096;             //Default 4096
            MachineShutdown = false;            //Shutdown Features are disabled until configured
            TemperatureControlEnabled = false;
            TempSensorID = -1;                  //Default is -1, this can be changed to the actual sensor id in the temp control program
        }
    }

    //Product
    [Table("tblProducts")]
    public class tblProduct_Product
    {
        private tblVirtualMachines_VirtualMachine _vm;

        public int ProductID { get; set; }
        /// <summary>
        /// The private setter means that, in this class, only the VM setter below changes the key.
        /// </summary>
        public int? VirtualMachineID { get; private set; }
        /// <summary>
        /// Assigning VM also sets VirtualMachineID; assigning null clears it.
        /// </summary>
        public virtual tblVirtualMachines_VirtualMachine VM
        {
            get { return _vm; }
            set
            {
                _vm = value;
                // The ID is copied when VM is assigned: a machine not yet saved gives 0 here, and
                // the key stays 0 even after the machine gets its real ID.
                this.VirtualMachineID = _vm?.VirtualMachineID;
            }
        }

        public string Name { get; set; }
        public string Selection { get; set; }
        public double Price { get; set; }
        public double Tax { get; set; }
        public double PriceWithTax { get; set; }

        public virtual ICollection<tblProductBarcodes_ProductBarcode> Barcodes { get; set; }
        public virtual ICollection<tblProductCategories_ProductCategories> Categories { get; set; }

        public tblProduct_Product()
        {
            Barcodes = new List<tblProductBarcodes_ProductBarcode>();
            Categories = new List<tblProductCategories_ProductCategories>();
        }
    }

    //Products Barcodes
    [Table("tblProductBarcodes")]
    public class tblProductBarcodes_ProductBarcode
    {
        private tblProduct_Product _product;

        public int RecordID { get; set; }
        public int? ProductID { get; private set; }
        /// <summary>
        /// Setting Product copies its ProductID, or null; a product not yet saved may give id 0.
        /// </summary>
        public virtual tblProduct_Product Product
        {
            get { return _product; }
            set
            {
                _product = value;
                this.ProductID = _product?.ProductID;
            }
        }
        public string Barcode { get; set; }
    }
    
    //Category
    [Table("tblCategories")]
    public class tblCategories_Category
    {
        public int CategoryID { get; set; }
        public string Name { get; set; }
    }

    //Product Categories
    [Table("tblProductCategories")]
    public class tblProductCategories_ProductCategories
    {
        private tblProduct_Product _product;
        private tblCategories_Category _category;

        public int RecordID { get; set; }
        /// <summary>
        /// ProductID and CategoryID each change only through their navigation setter, which makes
        /// this row a link between one product and one category.
        /// </summary>
        public int? ProductID { get; private set; }
        /// <summary>
        /// Setting Product copies its ProductID, or null.
        /// </summary>
        public virtual tblProduct_Product Product
        {
            get { return _product; }
            set
            {
                _product = value;
                this.ProductID = _product?.ProductID;
            }
        }
        public int? CategoryID { get; private set; }
        public virtual tblCategories_Category Category
        {
            get { return _category; }
            set
            {
                _category = value;
                // Unlike Product, this setter reads CategoryID without a null check, so Category
                // must be given a non-null value.
                this.CategoryID = _category.CategoryID;
            }
        }
    }
    
    //Hardware Information for the Temperature Control
    [Table("tblHardwareInfo")]
    public class tblHardwareInfo_HardwareInfo
    {
        private tblManufacturer_Manufacturer _mfg;
        private tblConnectionTypes_Connection _conn;
        private tblHardwareTypes_Hardware _hdw;

        public int RecordID { get; set; }
        /// <summary>
        /// MFGID has a private setter, but ConnectionID and HardwareID below are public, so those
        /// two can be set directly and then differ from their navigation objects.
        /// </summary>
        public int MFGID { get; private set; }
        public virtual tblManufacturer_Manufacturer MFG
        {
            get { return _mfg; }
            set
            {
                _mfg = value;
                // The manufacturer must be non-null because its MFGID is read directly; the
                // Connection and Hardware setters below follow the same rule.
                this.MFGID = _mfg.MFGID;
            }
        }
        public int ConnectionID { get; set; }
        public virtual tblConnectionTypes_Connection Connection
        {
            get { return _conn; }
            set
            {
                _conn = value;
                this.ConnectionID = _conn.ConnectionID;
            }
        }
        public int HardwareID { get; set; }
        public virtual tblHardwareTypes_Hardware Hardware
        {
            get { return _hdw; }
            set
            {
                _hdw = value;
                this.HardwareID = _hdw.HardwareID;
            }
        }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceSearchString { get; set; }
    }

    //Manufacturer
    [Table("tblManufactures")]
    public class tblManufacturer_Manufacturer
    {
        public int MFGID { get; set; }
        public string Name { get; set; }
    }
    
    //ConnectionType
    [Table("tblConnectionTypes")]
    public class tblConnectionTypes_Connection
    {
        public int ConnectionID { get; set; }
        public string ConnectionType { get; set; }
    }

    //HardwareType
    [Table("tblHardwareTypes")]
    public class tblHardwareTypes_Hardware
    {
        public int HardwareID { get; set; }
        public string HardwareType { get; set; }
    }
    
    //ServiceCredentials
    [Table("tblServiceCredentials")]
    public class tblServiceCredentials_ServiceCredential
    {
        private tblServiceNames_ServiceName _sn;

        public int ServiceCredentialID { get; set; }
        public int ServiceNameID { get; set; }
        public virtual tblServiceNames_ServiceName ServiceName
        {
            get { return _sn; }
            set
            {
                _sn = value;
                // ServiceNameID is public as well, so this copy is overwritten whenever
                // ServiceName is assigned; the value must be non-null.
                this.ServiceNameID = _sn.ServiceNameID;
            }
        }
        public string Username { get; set; }
        public string Password { get; set; }
        public string EndpointURL { get; set; }
        public string CertificateString { get; set; }
        public bool IsTestServer { get; set; }
        
    }

    //ServiceNames
    [Table("tblServiceNames")]
    public class tblServiceNames_ServiceName
    {
        public int ServiceNameID { get; set; }
        public string Name { get; set; }
    }

    //Logs
    [Table("tblLogs")]
    public class tblLogs_Log
    {
        public tblLogs_Log()
        {
            // The Guid key is created in the constructor, so each new log entry has its ID before
            // it is saved and needs no database-generated key.
            RecordID = Guid.NewGuid();
            // DateTime.Now is local machine time, not UTC.
            Timestamp = DateTime.Now;
        }

        public Guid RecordID { get; set; }
        public string LogLevel { get; set; }
        public string LogType { get; set; }
        public string EventLevel { get; set; }
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public string Note { get; set; }
        public string Metadata { get; set; }
        public string ExceptionData { get; set; }
    }

    //Options
    [Table("tblOptions")]
    public class tblOptions_Option
    {
        public int OptionID { get; set; }
        public string OptionName { get; set; }
        public string OptionValue { get; set; }
    }

    //Sales
    [Table("tblSales")]
    public class tblSales_Sale
    {
        public tblSales_Sale()
        {
            // The sale time defaults to local time at construction and can be overwritten before
            // saving.
            TimeOfSale = DateTime.Now;
        }

        public int RecordID { get; set; }
        /// <summary>
        /// ProductID and VirtualMachineID are strings here, while tblProducts and
        /// tblVirtualMachines use int keys.
        /// </summary>
        public string ProductID { get; set; }
        public string VirtualMachineID { get; set; }
        public string Selection { get; set; }
        public int AmountPaid { get; set; }
        public int TaxApplied { get; set; }
        public DateTime TimeOfSale { get; set; }
        public int SaleTypeID { get; set; }
        /// <summary>
        /// TransactionID is 64-bit, unlike the other int IDs in these tables.
        /// </summary>
        public Int64 TransactionID { get; set; }
    }

    //DexEvents
    [Table("tblDexEvents")]
    public class tblDexEvents_DexEvent
    {
        public int DexEventID { get; set; }
        public string TelemeterID { get; set; }
        public string EventType { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Message { get; set; }
    }
}
