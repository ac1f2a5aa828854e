/*
 * Turns exceptions into one formatted text line and defines plain data classes for machines,
 * products, hardware, logs, options, sales, credentials, temperature settings and DEX events.
 * ErrorHandler.HandleError builds its message from Entity Framework validation errors or the
 * exception message. It then adds the folder, file, method, line and column of one stack frame,
 * plus the first inner exception's message. The data classes hold the same fields as the table
 * classes in DBClasses.cs, some under other names, with related items held as objects or arrays
 * instead of navigation collections. Their parameterless constructors mostly give blank strings
 * and zero IDs.
 */
using System;

namespace DBDataLayerV2
{
    //Error Handling Class. Converts exceptions into an error message string
    public class ErrorHandler
    {
        public ErrorHandler() { }

        public ErrorHandler(Exception ex)
        {
            HandleError(ex);
        }

        /// <summary>
        /// The result is a single string in a fixed format; every location field starts at a
        /// placeholder and keeps it if its step fails. If the frame lookup throws, errMsg is still
        /// returned with "null" or 0 for the location fields.
        /// </summary>
        public string HandleError(Exception ex)
        {
            // With no stack information at all, the output begins "Folder: null, File:
            // Unavailable, Calling Method: null, Line: 0, Column: 0".
            string errMsg = "";
            string errFile = "null";
            string errFolder = "null";
            string errMethodName = "null";
            string innerEx = "";
            int errLine = 0;
            int errCol = 0;


            // The test is for the exact type, so a class derived from DbEntityValidationException
            // takes the else branch and reports only its Message.
            if (ex.GetType() == typeof(System.Data.Entity.Validation.DbEntityValidationException))
            {
                foreach (var validationErrors in (ex as System.Data.Entity.Validation.DbEntityValidationException).EntityValidationErrors)
                {
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        // Errors from every entity are joined into one string; two errors give
                        // "Property: Name, Error: required | Property: Price, Error: range | ",
                        // with a trailing separator. An exception with no validation errors leaves
                        // errMsg empty.
                        errMsg += string.Format("Property: {0}, Error: {1} | ", validationError.PropertyName, validationError.ErrorMessage);
                    }
                }
            }
            else
            {
                errMsg = ex.Message;
            }

            try
            {
                // Passing true asks for file, line and column data, which is only filled in when
                // debug symbols are available.
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(ex, true);

                // The last frame is the outermost method on the exception's trace, not the one
                // that threw. With zero frames GetFrame(0) returns null: the file is reported as
                // unavailable, the inner exception is still added, and the method lookup below
                // throws into the empty catch.
                System.Diagnostics.StackFrame stackFrame = stackTrace.FrameCount > 0 ? stackTrace.GetFrame(stackTrace.FrameCount - 1) : stackTrace.GetFrame(0);
                if (stackFrame?.GetFileName() != null)
                {
                    // Only backslashes separate the path: "C:\src\Data\Repo.cs" splits into four
                    // parts, giving file "Repo.cs" and folder "Data". A path with no backslash
                    // stays one part.
                    string[] fileSegments = stackFrame.GetFileName().Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    // With two parts or fewer, such as "Data\Repo.cs" or a single name, file and
                    // folder keep "null" and only the method, line and column are filled in.
                    if (fileSegments.Length > 2)
                    {
                        errFile = fileSegments[fileSegments.Length - 1];
                        errFolder = fileSegments[fileSegments.Length - 2];
                    }
                }
                else
                {
                    errFile = "Unavailable";
                }

                if (ex.InnerException != null)
                {
                    // Only the first inner exception's message is added; deeper inner exceptions
                    // are not read.
                    innerEx = ", Inner Exception: " + ex.InnerException.Message;
                }

                errMethodName = stackFrame.GetMethod().Name;
                // Without debug symbols the line and column numbers come back as 0, while the
                // method name is still read.
                errLine = stackFrame.GetFileLineNumber();
                errCol = stackFrame.GetFileColumnNumber();
            }
            catch { }


            // Example result: "Folder: Data, File: Repo.cs, Calling Method: Save, Line: 42,
            // Column: 13, Message: x, Inner Exception: y"; with no inner exception the string ends
            // after the message.
            return string.Format("Folder: {0}, File: {1}, Calling Method: {2}, Line: {3}, Column: {4}, Message: {5}{6}", errFolder, errFile, errMethodName, errLine, errCol, errMsg, innerEx);
        }
    }
    
    /// <summary>
    /// Pairs a connection-type ID with its name; it holds the same data as
    /// tblConnectionTypes_Connection, whose fields are named ConnectionID and ConnectionType.
    /// </summary>
    public class ConnectionType
    {
        public int RecordID
        {
            get;
            set;
        }

        public string TypeName
        {
            get;
            set;
        }

        public ConnectionType()
        {
            RecordID = 0;
            TypeName = "";
        }

        public ConnectionType(int ID, string connType)
        {
            RecordID = ID;
            TypeName = connType;
        }
    }

    public class HardwareType
    {
        public int RecordID
        {
            get;
            set;
        }

        public string TypeName
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike ConnectionType, the parameterless constructor leaves TypeName null, not "".
        /// </summary>
        public HardwareType() { }

        public HardwareType(int ID, string hType)
        {
            RecordID = ID;
            TypeName = hType;
        }
    }

    public class Manufacturer
    {
        public int RecordID
        {
            get;
            set;
        }

        public string MFGName
        {
            get;
            set;
        }

        /// <summary>
        /// MFGName stays null after this constructor; only the two-argument form sets it.
        /// </summary>
        public Manufacturer() { }

        public Manufacturer(int ID, string name)
        {
            RecordID = ID;
            MFGName = name;
        }
    }
    
    /// <summary>
    /// Holds the manufacturer, connection type and hardware type as objects rather than ID numbers;
    /// each one is null after the parameterless constructor.
    /// </summary>
    public class HardwareInfo
    {
        public int RecordID
        {
            get;
            set;
        }

        public Manufacturer MFG
        {
            get;
            set;
        }

        public ConnectionType ConnType
        {
            get;
            set;
        }

        public HardwareType HWType
        {
            get;
            set;
        }

        public string Model
        {
            get;
            set;
        }

        public string SerialNumber
        {
            get;
            set;
        }

        public string DeviceSearchString
        {
            get;
            set;
        }

        public HardwareInfo()
        {
            RecordID = 0;
            MFG = null;
            ConnType = null;
            HWType = null;
            Model = "";
            SerialNumber = "";
            DeviceSearchString = "";
        }

        public HardwareInfo(int ID, Manufacturer mfg, ConnectionType cType, HardwareType hwType, string model, string serial, string searchString)
        {
            RecordID = ID;
            MFG = mfg;
            ConnType = cType;
            HWType = hwType;
            Model = model;
            SerialNumber = serial;
            DeviceSearchString = searchString;
        }
    }

    /// <summary>
    /// Has the same fields as tblLogs_Log, and its parameterless constructor also makes a new Guid
    /// and the current local time.
    /// </summary>
    public class Log
    {
        public Guid RecordID
        {
            get;
            set;
        }

        public string LogLevel
        {
            get;
            set;
        }

        public string LogType
        {
            get;
            set;
        }

        public string EventLevel
        {
            get;
            set;
        }

        public DateTime Timestamp
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public string Note
        {
            get;
            set;
        }

        public string Metadata
        {
            get;
            set;
        }

        public string ExceptionData
        {
            get;
            set;
        }

        public Log()
        {
            RecordID = Guid.NewGuid();
            LogLevel = "";
            LogType = "";
            EventLevel = "";
            Timestamp = DateTime.Now;
            Message = "";
            Note = "";
            Metadata = "";
            ExceptionData = "";
        }

        /// <summary>
        /// This overload copies every value as given, so the caller supplies the ID and timestamp
        /// and no Guid is generated.
        /// </summary>
        public Log(Guid ID, string level, string type, string eLevel, DateTime tStamp, string message, string note, string metaData, string exData)
        {
            RecordID = ID;
            LogLevel = level;
            LogType = type;
            EventLevel = eLevel;
            Timestamp = tStamp;
            Message = message;
            Note = note;
            Metadata = metaData;
            ExceptionData = exData;
        }
    }

    /// <summary>
    /// Pairs an array of logs with a count that is stored separately; nothing here ties
    /// TotalRecords to Logs.Length.
    /// </summary>
    public class LogList
    {
        public Log[] Logs;
        public int TotalRecords;

        public LogList(Log[] logs, int total)
        {
            Logs = logs;
            TotalRecords = total;
        }
    }
  
    public class Option
    {
        public int OptionID { get; set; }
        public string OptionName { get; set; }
        public string OptionValue { get; set; }

        public Option()
        {
            OptionID = 0;
            OptionName = "";
            OptionValue = "";
        }

        public Option(int ID, string name, string value)
        {
            this.OptionID = ID;
            this.OptionName = name;
            this.OptionValue = value;
        }
    }
    
    public class Product
    {
        public int ProductID { get; set; }
        /// <summary>
        /// VirtualMachineID is a plain int here, while tblProduct_Product uses int?, so a product
        /// with no machine shows as 0.
        /// </summary>
        public int VirtualMachineID { get; set; }
        public string Name { get; set; }
        public string Selection { get; set; }
        public double Price { get; set; }
        public double Tax { get; set; }
        public double PriceWithTax { get; set; }
        /// <summary>
        /// Each constructor leaves any array it does not take as null, so callers must check for
        /// null, not only for an empty array.
        /// </summary>
        public ProductBarcode[] ProductBarcodes { get; set; }
        public ProductCategory[] ProductCategories { get; set; }

        public Product()
        {
            ProductID = 0;
            VirtualMachineID = 0;
            Name = "";
            Selection = "";
            Price = 0;
            Tax = 0;
            PriceWithTax = 0;
            ProductBarcodes = null;
            ProductCategories = null;
        }

        public Product(int productID, int vMachine, string name, string selection, double price, double tax, double priceWTax)
        {
            this.ProductID = productID;
            this.VirtualMachineID = vMachine;
            this.Name = name;
            this.Selection = selection;
            this.Price = price;
            this.Tax = tax;
            this.PriceWithTax = priceWTax;
            this.ProductBarcodes = null;
            this.ProductCategories = null;
        }

        /// <summary>
        /// Passing a null literal as the eighth argument matches both this overload and the
        /// ProductCategory[] one, so the compiler rejects it unless the null is cast to one array
        /// type.
        /// </summary>
        public Product(int productID, int vMachine, string name, string selection, double price, double tax, double priceWTax, ProductBarcode[] barcodes)
        {
            this.ProductID = productID;
            this.VirtualMachineID = vMachine;
            this.Name = name;
            this.Selection = selection;
            this.Price = price;
            this.Tax = tax;
            this.PriceWithTax = priceWTax;
            this.ProductBarcodes = barcodes;
            this.ProductCategories = null;
        }

        public Product(int productID, int vMachine, string name, string selection, double price, double tax, double priceWTax, ProductCategory[] categories)
        {
            this.ProductID = productID;
            this.VirtualMachineID = vMachine;
            this.Name = name;
            this.Selection = selection;
            this.Price = price;
            this.Tax = tax;
            this.PriceWithTax = priceWTax;
            this.ProductCategories = categories;
            this.ProductBarcodes = null;
        }

        public Product(int productID, int vMachine, string name, string selection, double price, double tax, double priceWTax, ProductBarcode[] barcodes, ProductCategory[] categories)
        {
            this.ProductID = productID;
            this.VirtualMachineID = vMachine;
            this.Name = name;
            this.Selection = selection;
            this.Price = price;
            this.Tax = tax;
            this.PriceWithTax = priceWTax;
            this.ProductCategories = categories;
            this.ProductBarcodes = barcodes;
        }
    }

    public class ProductCategory
    {
        public int RecordID { get; set; }
        public int ProductID { get; set; }
        /// <summary>
        /// The category is held as a whole object rather than a CategoryID, and it is null after
        /// the parameterless constructor.
        /// </summary>
        public Category Category { get; set; }

        public ProductCategory()
        {
            RecordID = 0;
            ProductID = 0;
            this.Category = null;
        }

        public ProductCategory(int ID, int productID, Category category)
        {
            this.RecordID = ID;
            this.ProductID = productID;
            this.Category = category;
        }
    }

    public class Category
    {
        public int CategoryID { get; set; }
        public string Name { get; set; }

        public Category()
        {
            CategoryID = 0;
            Name = "";
        }

        public Category(int categoryID, string name)
        {
            this.CategoryID = categoryID;
            this.Name = name;
        }
    }

    public class ProductBarcode
    {
        public int RecordID { get; set; }
        public int ProductID { get; set; }
        public string Barcode { get; set; }

        public ProductBarcode()
        {
            RecordID = 0;
            ProductID = 0;
            Barcode = "";
        }

        public ProductBarcode(int ID, int productID, string barcode)
        {
            this.RecordID = ID;
            this.ProductID = productID;
            this.Barcode = barcode;
        }
    }

    /// <summary>
    /// Has the same fields as tblSales_Sale, with SaleTypeID renamed SaleType; product and machine
    /// IDs stay strings, defaulting to "0".
    /// </summary>
    public class Sale
    {
        public int RecordID { get; set; }
        public string ProductID { get; set; }
        public string VirtualMachineID { get; set; }
        public string Selection { get; set; }
        public int AmountPaid { get; set; }
        public int TaxApplied { get; set; }
        public DateTime TimeOfSale { get; set; }
        public int SaleType { get; set; }
        public Int64 TransactionID { get; set; }

        public Sale()
        {
            RecordID = 0;
            ProductID = "0";
            VirtualMachineID = "0";
            Selection = "";
            AmountPaid = 0;
            TaxApplied = 0;
            // The default sale time is the local time at construction, as in tblSales_Sale.
            TimeOfSale = DateTime.Now;
            SaleType = 0;
            TransactionID = 0;
        }

        public Sale(int ID, string productID, string vMachineID, string selection, int amtPaid, int taxApplied, DateTime timeOfSale, int saleType, Int64 transactionID)
        {
            this.RecordID = ID;
            this.ProductID = productID;
            this.VirtualMachineID = vMachineID;
            this.Selection = selection;
            this.AmountPaid = amtPaid;
            this.TaxApplied = taxApplied;
            this.TimeOfSale = timeOfSale;
            this.SaleType = saleType;
            this.TransactionID = transactionID;
        }
    }

    public class ServiceCredential
    {
        public int RecordID { get; set; }
        /// <summary>
        /// After the parameterless constructor NameOfService is an empty ServiceName rather than
        /// null, but the other constructor stores whatever is passed, null included.
        /// </summary>
        public ServiceName NameOfService { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string EndpointURL { get; set; }
        public string CertificateString { get; set; }
        /// <summary>
        /// IsTest, called IsTestServer in tblServiceCredentials_ServiceCredential, is set by
        /// neither constructor, so it stays false unless assigned.
        /// </summary>
        public bool IsTest { get; set; }

        public ServiceCredential()
        {
            RecordID = 0;
            NameOfService = new ServiceName();
            Username = "";
            Password = "";
            EndpointURL = "";
            CertificateString = "";
        }

        public ServiceCredential(int ID, ServiceName serviceName, string username, string password, string endpoint, string certificate)
        {
            this.RecordID = ID;
            this.NameOfService = serviceName;
            this.Username = username;
            this.Password = password;
            this.EndpointURL = endpoint;
            this.CertificateString = certificate;
        }
    }
    
    public class ServiceName
    {
        public int RecordID { get; set; }
        public string Name { get; set; }

        public ServiceName()
        {
            RecordID = 0;
            Name = "";
        }

        public ServiceName(int ID, string name)
        {
            this.RecordID = ID;
            this.Name = name;
        }
    }

    public class VirtualMachine
    {
        public int VirtualMachineID { get; set; }
        public string Name { get; set; }
        public string TelemeterID { get; set; }
        public string AssetID { get; set; }
        public Product[] Products { get; set; }
        public Temperature Temp { get; set; }
        public DateTime LastDex { get; set; }

        /// <summary>
        /// AssetID stays null here, unlike Name and TelemeterID, and LastDex stays
        /// DateTime.MinValue; neither other constructor sets LastDex either.
        /// </summary>
        public VirtualMachine()
        {
            VirtualMachineID = 0;
            Name = "";
            TelemeterID = "";
            Products = null;
            Temp = null;
        }

        /// <summary>
        /// This overload leaves Products null; the next overload takes the array.
        /// </summary>
        public VirtualMachine(int ID, string name, string telemeterID, string assetID, Temperature temp)
        {
            this.VirtualMachineID = ID;
            this.Name = name;
            this.TelemeterID = telemeterID;
            this.AssetID = assetID;
            this.Products = null;
            this.Temp = temp;
        }

        public VirtualMachine(int ID, string name, string telemeterID, string assetID, Product[] products, Temperature temp)
        {
            this.VirtualMachineID = ID;
            this.Name = name;
            this.TelemeterID = telemeterID;
            this.AssetID = assetID;
            this.Products = products;
            this.Temp = temp;
        }
    }
    
    public class Temperature
    {
        public int VirtualMachineID { get; set; }
        public int WarningDuration { get; set; }
        public int MaxTempWarning { get; set; }
        public int MaxTempShutdown { get; set; }
        public bool MachineShutdown { get; set; }
        public bool TemperatureControlEnabled { get; set; }
        public int? TempSensorID { get; set; }
        
        /// <summary>
        /// The default settings are all zero, not the 30-second, 1024 and 4096 defaults that
        /// tblTempertura_Temperatura sets.
        /// </summary>
        public Temperature()
        {
            VirtualMachineID = 0;
            WarningDuration = 0;
            MaxTempWarning = 0;
            MaxTempShutdown = 0;
            MachineShutdown = false;
            TemperatureControlEnabled = false;
            // The sensor ID defaults to 0, while the table class defaults to -1.
            TempSensorID = 0;
        }

        /// <summary>
        /// The sensor parameter is a plain int, so this constructor cannot set TempSensorID to
        /// null; only direct assignment can.
        /// </summary>
        public Temperature(int virtualMachineID, int warnDuration, int maxTempWarning, int maxTempShutdown, bool machineShutdown, bool tempControlEnabled, int tempSensorID)
        {
            VirtualMachineID = virtualMachineID;
            WarningDuration = warnDuration;
            MaxTempWarning = maxTempWarning;
            MaxTempShutdown = maxTempShutdown;
            MachineShutdown = machineShutdown;
            TemperatureControlEnabled = tempControlEnabled;
            TempSensorID = tempSensorID;
        }
    }

    public class DexEvent
    {
        public int DexEventID { get; set; }
        public string TelemeterID { get; set; }
        public string EventType { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Message { get; set; }

        public DexEvent()
        {
            DexEventID = 0;
            TelemeterID = "";
            EventType = "";
            // TimeStamp defaults to the local time at construction; the five-argument overload
            // uses the value passed in.
            TimeStamp = DateTime.Now;
            Message = "";
        }

        public DexEvent(int dexEventID, string telemeterID, string eventType, DateTime timestamp, string message)
        {
            this.DexEventID = dexEventID;
            this.TelemeterID = telemeterID;
            this.EventType = eventType;
            this.TimeStamp = timestamp;
            this.Message = message;
        }
    }
}
