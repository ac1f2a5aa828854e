using System;
using System.Linq;

namespace VEDataTypes
{
    /// <summary>
    /// DEX audit data store; machines are keyed by a string ID here, but AddDEXEvent takes an int
    /// ID.
    /// </summary>
    public interface iDEXDataAccess
    {
        DateTime GetLastDexDate(string machID);

        bool AddLastDexDate(DateTime time, string machID);

        /// <summary>
        /// The type argument is one of the DEXEventTypes strings.
        /// </summary>
        bool AddDEXEvent(string type, string message, DateTime time, int machid);

        int getCashSalesValue(string machID, DateTime since);

        int getCashSales(string machID, DateTime since);

        /// <summary>
        /// cashlessID picks which cashless device the sales are counted for.
        /// </summary>
        int getCashlessSalesValue(string machID, DateTime since, char cashlessID);

        int getCashlessSales(string machID, DateTime since, char cashlessID);

        string getCashlessSerial();

        string getCashlessModel();

        int getTotalSalesValue(string machID, DateTime since);

        
        int getSales(string selection, string machID, DateTime since);

        int getSalesValue(string selection, string machID, DateTime since);

        /// <summary>
        /// Counts events of one DEXEventTypes code recorded since the given time.
        /// </summary>
        int getDEXEventCount(string MachID, DateTime since, string type);
        
    }

    /// <summary>
    /// Full data access for the machine, including the DEX queries it inherits.
    /// </summary>
    public interface iDataLayerWrapper : iDEXDataAccess
    {
        string getDEXPort();
        string getBarcodePort();
        string getSensorBoardPort();
        iBillValidator getBillValidator();
        int GetServiceID(string name);
        int AddServiceName(string name);
        /// <summary>
        /// Options are addressed by numeric ID.
        /// </summary>
        bool AddOptionData(string option, string value, int optionID);
        bool RemoveOption(int optionID);
        string getDBOption(int optionID);
        ServiceCredentials getFinancialService();
        /// <summary>
        /// Inserts the credentials for a service or replaces the ones already stored.
        /// </summary>
        bool InsertOrUpdateServiceCredential(string service, string username, string password, string endpoint, string cert, bool isTest);
        string getDeviceID();

        /// <summary>
        /// Gets all the temperature settings in the Database
        /// </summary>
        /// <returns>All the temperature settings defined in the Database</returns>
        TemperatureSettings[] getTemperatureSettings();

        /// <summary>
        /// Queries the Database for model information that matches a specified hardware type
        /// </summary>
        /// <param name="type">
        /// The type of component being searched for, values will be something akin to:
        /// "Bill Accepter"
        /// "QR Scanner"
        /// "Keypad"
        /// Etc.
        /// </param>
        string GetHardwareModel(string type);

        /// <summary>
        /// Adds or updates the given hardware data in the Database
        /// </summary>
        /// <param name="hwtype">
        /// The type of component being searched for, values will be something akin to:
        /// "Bill Accepter"
        /// "QR Scanner"
        /// "Keypad"
        /// Etc.
        /// </param>
        /// <param name="Manufacturer">
        /// The manufacturer of the hardware.
        /// If the manufacturer is not found in the Database
        /// it will be added.
        /// </param>
        /// <param name="connectionType">
        /// The connection type, values will be akind to:
        /// RS-232
        /// USB
        /// ACH-SMS
        /// etc.
        /// </param>
        /// <param name="serial">The serial of the part, (if it has one)</param>
        /// <param name="model">The model of the part</param>
        /// <param name="search">Serial search code, used to identify hardware during recognition</param>
        /// <param name="subsearch">Secondary hardware search code</param>
        /// <param name="exclusion">
        /// Every single one of this vending machines once upon a time had a BIL7000
        /// labeled as an AE1201. If a BA has an exclusion, then it will not be selected when
        /// scanning for AE1201s, even if the search model hits
        /// </param>
        bool UpdateOrAddHardwareInfo(string hwtype, string Manufacturer, string connectionType,
                                     string serial, string model, string search = "", string subsearch = "",
                                     string exclusion = "");

        /// <summary>
        /// Gets the ID of the Connection Type
        /// </summary>
        /// <param name="type">Type of connection (RS-232, USB, ACH-SMS, etc.)</param>
        int getConnectionTypeID(string type);

        /// <summary>
        /// Adds a new connection type to the Database and returns
        /// true if the connection is successful.
        /// </summary>
        /// <param name="type">
        /// Connection Type like "RS-232", "USB", etc.
        /// </param>
        bool AddConnectionType(string type);

        /// <summary>
        /// Gets the Database ID of the hardware type
        /// </summary>
        /// <param name="type">Hardware Type (Bill Accepter, QR Scanner, etc.)</param>
        int getHardwareTypeID(string type);

        /// <summary>
        /// Adds a new hardware type to the Database and returns
        /// true if successful.
        /// </summary>
        bool AddHardwareType(string type);

        /// <summary>
        /// Gets the Manufacturer ID from the Database
        /// </summary>
        /// <param name="mfg">Manufacturer Name</param>
        int GetManufacturerID(string mfg);

        /// <summary>
        /// Adds a new Manufacturer to the Database
        /// </summary>
        /// <param name="mfg">Manufacturer Name</param>
        bool AddManufacturer(string mfg);

        /// <summary>
        /// Gets the endpoint for a service (crediton, etc)
        /// </summary>
        /// <param name="service">The name of the service</param>
        string GetServiceEndpoint(string service);

        /// <summary>
        /// Returns the kiosk identifier.
        /// </summary>
        string GetKioskID();

        /// <summary>
        /// Shared logger for components that hold this wrapper.
        /// </summary>
        iLoggerObject Log { get; }
    }
}
