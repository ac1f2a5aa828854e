/*
 * Connects the kiosk's local database, the remote kiosk service and the serial hardware. Device
 * ports are found by reading newline-separated search terms for a hardware type from the database
 * and matching them against WMI Plug and Play entries; the bill validator and DEX ports are also
 * kept in shared static fields. getUpdates replaces the local machine and product tables with the
 * remote list, keeping each known machine's temperature settings and last DEX time. getDataFomDB
 * then turns those tables into UI machines, planograms and products, while sales are stored as one
 * total row plus one row per unit and regrouped by transaction for upload.
 */
using DBDataLayerV2;
using DBLayerV2Utilities.KioskMiddlewareService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Text;
using VEDataTypes;
using Talmemex.FinancialManagement;

namespace DBLayerV2Utilities.Utilities
{
    //Generic DataProvider for DEXDataLayer
    //Also acts as DClass to DB Class Conversion store 
    public class dlDexAccess : iDataLayerWrapper, iDEXDataAccess
    {
        /// <summary>
        /// Every query and write goes through this store; only the public constructor creates it,
        /// so the private parameterless constructor leaves it and Log unset.
        /// </summary>
        private DatabaseDataAccessV2 db;

        public event EventHandler<SQLFailureArgs> SQLConnectionFailure;

        /// <summary>
        /// Shared by all instances; getDEXPort overwrites it on every call with the latest lookup,
        /// which is empty when no device matched.
        /// </summary>
        public static string dexport;
        /// <summary>
        /// Shared by all instances; getBillValidatorPort, and so getBillValidator, overwrites it on
        /// every call.
        /// </summary>
        public static string validatorport;

        public dlDexAccess(iLoggerObject log)
        {
            Log = log;
            db = new DatabaseDataAccessV2();
        }

        private dlDexAccess()
        {

        }

        public iLoggerObject Log { get; private set; }

        public string getBarcodePort()
        {
            // The hardware record named BarcodeScanner supplies the search terms; the result is a
            // port name such as COM3, or empty.
            HardwareSearchTerms terms = getHardwareTerms("BarcodeScanner");
            return getDevicePort( terms );
        }

        private string getSensorBoardSubString()
        {
            // This is the PID and VID for a SapphireBoard
            // Used for SapphireBoard identification
            return "PID_6001+VESB1";
        }

        public int getConnectionTypeID(string type)
        {
            // -1 marks a missing type, so callers can tell it apart from any stored record ID.
            ConnectionType match = db.GetConnectionType(type);

            if (match == null)
            {
                return -1;
            }
            else
            {
                return match.RecordID;
            }
        }

        //looking at the wmi management extension classes to find the right hardware component
        private string getDevicePort(HardwareSearchTerms terms )
        {
            // Scans every Plug and Play entity and stops at the first whose Caption contains
            // MainSearch, whose DeviceID lacks Exclusion and whose DeviceID contains
            // SecondarySearch. The last two checks are skipped when their term is empty, and an
            // empty MainSearch matches every caption. With no match the result stays empty.
            string retval = string.Empty;
            string retstring = "";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity"))
            {
                foreach (ManagementObject device in searcher.Get())
                {


                    // Entities without a caption are skipped before any term is tested.
                    if (device["Caption"] != null)
                    {
                        retstring += device["Caption"].ToString() + "\t" + device["DeviceID"].ToString() + "\n";
                        string cap = device["Caption"].ToString();
                        string did = device["DeviceID"].ToString();

                        if (cap.Contains(terms.MainSearch))
                        {
                            if (terms.Exclusion.Length == 0 || !did.Contains(terms.Exclusion))
                            {
                                if (terms.SecondarySearch.Length == 0 || did.Contains(terms.SecondarySearch))
                                {
                                    StringBuilder sb = new StringBuilder();

                                    foreach (PropertyData prop in device.Properties)
                                    {
                                        sb.Append(prop.Name);
                                        sb.Append('\t');

                                        if (prop.Value != null)
                                        {
                                            sb.AppendLine(prop.Value.ToString());
                                        }
                                    }

                                    string deviceAttributes = sb.ToString();

                                    retval = device["Caption"].ToString();

                                    // The first matching device decides the outcome: a caption
                                    // without COM ends the search with an empty result instead of
                                    // trying later devices.
                                    if (!retval.Contains("COM"))
                                    {
                                        return string.Empty;
                                    }

                                    // Keeps the text from the last "(COM" onward and strips the
                                    // parentheses, so "USB Serial Port (COM4)" becomes "COM4".
                                    retval = retval.Substring(retval.LastIndexOf("(COM")).Replace("(", string.Empty).Replace(")", string.Empty);

                                    Console.WriteLine("serial port : {0}", device["Caption"]);

                                    return retval;
                                }
                            }
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Looks the hardware record up by numeric type and parses its DeviceSearchString into the
        /// three terms.
        /// </summary>
        private HardwareSearchTerms getHardwareTerms(int type)
        {
            HardwareSearchTerms terms = new HardwareSearchTerms();

            string search = db.GetHardwareInfo(type).DeviceSearchString;

            terms.parseSearchTerms(search);

            return terms;
        }

        /// <summary>
        /// Same as the int overload but looks the record up by type name, as all four port lookups
        /// in this class do.
        /// </summary>
        private HardwareSearchTerms getHardwareTerms(string type)
        {
            HardwareSearchTerms terms = new HardwareSearchTerms();

            string search = db.GetHardwareInfo(type).DeviceSearchString;

            terms.parseSearchTerms(search);

            return terms;
        }

        public string getDEXPort()
        {
            getDEXPortString();
            // Resolves the port from the DexPort hardware record and stores it in the static field
            // before returning it.
            dexport= getDevicePort(getHardwareTerms("DexPort"));
            return dexport;
        }

        private string getDEXPortString()
        {
            return "USB Serial Port";
        }

        private string getValidatorIDString()
        {
            return "USB Serial Port";
        }

        public string getBillValidatorPort()
        {
            getValidatorIDString();
            // Resolves the port from the BillValidator hardware record and stores it in the static
            // field before returning it.
            validatorport = getDevicePort(getHardwareTerms( "BillValidator" ));        
            return validatorport;
        }

        #region iDataLayerWrapper Members
        public iBillValidator getBillValidator()
        {
            iBillValidator validator = null;

            // Returns null when no BillValidator record exists. Model AE2812U5M selects
            // MeiAE2812U5MValidator, and any other model, including an empty one, selects
            // PyramidApex7000Validator; both are given the port found by getBillValidatorPort.
            HardwareInfo info = db.GetHardwareInfo("BillValidator");

            if (info == null)
            {
                return null;
            }

            if (info.Model == "AE2812U5M")
            {
                validator = new MeiAE2812U5MValidator(false, getBillValidatorPort());
            }else{
                validator= new PyramidApex7000Validator(false, Log, getBillValidatorPort());
            }

            return validator;
        }

        //Gets new data from remote
        public void getUpdates()
        {
            // The kiosk ID sent to the service is the stored device ID option or, failing that,
            // the Ethernet MAC address.
            string id = getDeviceID();
            VirtualMachine[] mlist = db.GetAllVirtualMachines();
            // Indexes the local machines by AssetID so the refresh can carry over their settings;
            // Add requires every AssetID to be unique.
            Dictionary<string, VirtualMachine> hash = new Dictionary<string, VirtualMachine>();

            foreach (VirtualMachine vm in mlist)
            {
                hash.Add(vm.AssetID, vm) ;
            }

            GetremoteData(id, hash);

        }

        public void GetremoteData(string kioskID, Dictionary<string, VirtualMachine> hash)
        {
            using (KioskServiceClient manager = new KioskServiceClient())
            {
                // A successful response first clears the local machine and product tables, so the
                // remote list replaces them rather than adding to them.
                MiddlewareMachineList mlist = manager.GetMachines(kioskID);

                if (mlist.Success)
                {
                    db.DeleteAllVirtualMachines();
                    db.DeleteAllProducts();
                }

                foreach (KioskMachine kp in mlist.machines)
                {
                    Dictionary<int, DBDataLayerV2.Product> products = new Dictionary<int, DBDataLayerV2.Product>();
                    
                    // Built with record ID 0 and no temperature settings; kp.MachineID is then
                    // looked up among the local AssetID keys.
                    VirtualMachine currentMachine =new VirtualMachine(0,kp.MachineName,kp.Telemeter_ID ,kp.MachineID, null);
                    if (hash.ContainsKey(kp.MachineID))
                    {
                        // A machine already known locally keeps its temperature settings, copied
                        // field by field into a new Temperature object, and its last DEX time.
                        // This copy reads the local machine's Temp, so that Temp is expected to be
                        // set. Machines new to the kiosk start with the current time as their last
                        // DEX time.
                        if (currentMachine.Temp == null)
                        {
                            currentMachine.Temp = new DBDataLayerV2.Temperature();
                            currentMachine.Temp.WarningDuration = hash[kp.MachineID].Temp.WarningDuration;
                            currentMachine.Temp.MaxTempWarning = hash[kp.MachineID].Temp.MaxTempWarning;
                            currentMachine.Temp.MaxTempShutdown = hash[kp.MachineID].Temp.MaxTempShutdown;
                            currentMachine.Temp.MachineShutdown = hash[kp.MachineID].Temp.MachineShutdown;
                            currentMachine.Temp.TemperatureControlEnabled = hash[kp.MachineID].Temp.TemperatureControlEnabled;
                            currentMachine.Temp.TempSensorID = hash[kp.MachineID].Temp.TempSensorID;
                        }
                        currentMachine.LastDex = hash[kp.MachineID].LastDex;
                    }
                    else
                        currentMachine.LastDex = DateTime.Now;

                    db.AddVirtualmachine(currentMachine.Name, currentMachine.TelemeterID, currentMachine.AssetID, currentMachine.LastDex, currentMachine.Temp);

                    List<ProductBarcode> pbList = new List<ProductBarcode>();
                    products.Clear();

                    foreach (KioskProduct prod in kp.Products )
                    {
                        // When one machine lists the same ProductID more than once, only the first
                        // occurrence and its barcodes are kept.
                        if (products.ContainsKey(prod.ProductID ) == false)
                        {
                            // pbList is reused for every product; clearing it is harmless because
                            // ToArray below gives each product its own barcode array.
                            pbList.Clear();
                            foreach (String bc in prod.Barcodes)
                            {
                                pbList.Add(new ProductBarcode(0, prod.ProductID, bc));                                        
                            }

                            DBDataLayerV2.Product p = new DBDataLayerV2.Product(prod.ProductID, currentMachine.VirtualMachineID, prod.Name, prod.Selection, prod.Price, prod.TaxAmount, prod.PriceWTax);
                            p.ProductBarcodes = pbList.ToArray();

                            products.Add(p.ProductID, p);                                    
                        }
                    }
                    //save everything
                    db.AddProducts(kp.MachineID, products.Values.ToArray());

                }
            }
        }
        /// <summary>
        /// Fills the two caller-supplied lists from the local tables: one UI machine with an empty
        /// planogram per stored machine, then one planogram product per stored product row. Rows
        /// sharing a ProductID reuse a single KioskProduct object. A product whose Name reads
        /// VE_FAKE becomes FakeProduct instead of entering a planogram or productList.
        /// </summary>
        public void getDataFomDB(List<KioskUI.Types.VirtualVendingMachine> machinesList, List<KioskUI.Types.KioskPlanogramProduct> productList)
        {
            // Reset first, so a call with no VE_FAKE row leaves it null; if there are several, the
            // last one read wins.
            FakeProduct = null;
            Dictionary<int, KioskUI.Types.KioskProduct> types = new Dictionary<int, KioskUI.Types.KioskProduct>();
            Dictionary<int, KioskUI.Types.VirtualVendingMachine> vms = new Dictionary<int, KioskUI.Types.VirtualVendingMachine>();
            KioskUI.Types.KioskProduct temp;
            KioskUI.Types.VirtualVendingMachine tempVM;
            List<DBDataLayerV2.Product> vmProducts = new List<DBDataLayerV2.Product>();

            DBDataLayerV2.VirtualMachine[] dbVMs = db.GetAllVirtualMachines();

            foreach (DBDataLayerV2.VirtualMachine dbVM in dbVMs)
            {
                tempVM = new KioskUI.Types.VirtualVendingMachine();
                tempVM.TelemeterID = dbVM.TelemeterID;
                tempVM.MachineID = dbVM.VirtualMachineID;
                tempVM.MachineName = dbVM.Name;
                // Each planogram is named by the machine's database ID as text, e.g. 7 becomes
                // "7".
                VEDataTypes.Planogram<KioskUI.Types.KioskPlanogramProduct, KioskUI.Types.KioskProduct> plan = new VEDataTypes.Planogram<KioskUI.Types.KioskPlanogramProduct, KioskUI.Types.KioskProduct>(Convert.ToString(dbVM.VirtualMachineID));
                tempVM.Plan = plan;
                machinesList.Add(tempVM);
                // Maps the database machine ID to its UI machine so each product row can find its
                // planogram.
                vms.Add(tempVM.MachineID, tempVM);

                // Products are gathered for all machines before any is placed, so every machine is
                // already in vms when its products are processed.
                vmProducts.AddRange(db.GetAllProducts(dbVM.VirtualMachineID));
            }

            foreach (DBDataLayerV2.Product dbProd in vmProducts)
            {
                int mid = dbProd.VirtualMachineID;
                int typeHash = dbProd.ProductID;
                // Caches one KioskProduct per ProductID; the first row seen sets its name and
                // barcodes for all later rows with that ID.
                if (!types.ContainsKey(typeHash))
                {
                    KioskUI.Types.KioskProduct prodType = new KioskUI.Types.KioskProduct();
                    string[] barcodes=null;
                    // A row without barcodes gets an empty array rather than null.
                    if(dbProd.ProductBarcodes != null){
                        barcodes = new string[dbProd.ProductBarcodes.Length];
                        int i=0;
                        foreach (DBDataLayerV2.ProductBarcode dbbc in dbProd.ProductBarcodes)
                        {
                            barcodes[i++] = dbbc.Barcode;
                        }
                    }
                    else{
                        barcodes = new string[0];
                    }
                    prodType.setData(dbProd.Name, Convert.ToString(dbProd.ProductID), dbProd.Name, Convert.ToString(dbProd.ProductID), null, barcodes);
                    types.Add(typeHash,  prodType);
                    temp = prodType;
                }
                else
                {
                    temp = types[typeHash];
                }

                // Rows whose machine ID is not among the loaded machines are skipped.
                if (vms.ContainsKey(mid))
                {
                    KioskUI.Types.VirtualVendingMachine foundVM = vms[mid];
                    if (temp.Name == "VE_FAKE")
                    {
                        FakeProduct = new KioskUI.Types.KioskPlanogramProduct(temp, dbProd.Price, dbProd.PriceWithTax, dbProd.Tax,mid);
                        FakeProduct.Selection = dbProd.Selection;
                        FakeProduct.VendingMachine = foundVM;
                    }
                    else
                    {
                        // AddProduct places the product at its selection in that machine's
                        // planogram; the returned entry is linked to the machine and the shared
                        // product type and then handed to the caller.
                        KioskUI.Types.KioskPlanogramProduct remoteProd = foundVM.Plan.AddProduct(dbProd.Selection, temp, dbProd.Price, dbProd.PriceWithTax, dbProd.Tax, mid);
                        remoteProd.VendingMachine = vms[mid];
                        remoteProd.Product = temp;
                        productList.Add(remoteProd);
                    }

                }
            }
        }


        private KioskUI.Types.KioskPlanogramProduct fakeProduct;

        /// <summary>
        /// Set only by getDataFomDB; callers can read it but not assign it.
        /// </summary>
        public KioskUI.Types.KioskPlanogramProduct FakeProduct
        {
            get { return fakeProduct; }
            private set { fakeProduct = value; }
        }
        #endregion

        #region iDEXDataAccess Members

        /// <summary>
        /// Writes one eTotal row with the transaction's total and tax in cents, product 0 and
        /// identifier Total. Then one row per unit sold is written in the given sales type, so an
        /// item with Quantity 3 adds three rows, each holding the item's unit total and tax
        /// converted by DollarsToCents. All rows share transID, which getAllSales later groups by.
        /// </summary>
        public void AddSaleData(long transID, int amount, SalesTransaction saleList, DatabaseDataAccessV2.ESalesType type)
        {
            db.AddSale(0, "0", "Total", saleList.SalesTotalCents, saleList.SalesTaxCents, saleList.SaleTime, (int)DatabaseDataAccessV2.ESalesType.eTotal, transID);

            foreach (SalesItem item in saleList.Products)
            {
                for(int i =0; i<item.Quantity; i ++)
                {
                    // int.Parse requires each item ID to be numeric text.
                    db.AddSale(int.Parse(item.ID), item.LocationID, item.SalesIdentifier, CurrencyUtilities.DollarsToCents ( item.UnitTotal), CurrencyUtilities.DollarsToCents ( item.UnitTax), saleList.SaleTime,(int) type, transID);
                }
            }
        }

        public string getDeviceID()
        {
            // The stored eDeviceID option is used when the returned row carries the requested ID.
            // Otherwise the result is the MAC address of the interface named Ethernet, written as
            // hex digits without separators, or null if no such interface exists.
            Option option = db.GetOption((int)DatabaseDataAccessV2.ESetupOptions.eDeviceID);

            if (option != null && option.OptionID == (int)DatabaseDataAccessV2.ESetupOptions.eDeviceID)
            {
                return option.OptionValue;
            }
            else
            {
                return (from nic in NetworkInterface.GetAllNetworkInterfaces()
                        where nic.Name == "Ethernet"
                        select nic.GetPhysicalAddress().ToString()).FirstOrDefault();
            }
        }

        public bool InsertOrUpdateServiceCredential(string service, string username, string password, string endpoint, string cert, bool isTest)
        {
            // Returns true once the store call returns; the other bool methods below do the same,
            // except AddLastDexDate, which passes on the store's result.
            db.InsertOrUpdateServiceCredential(service, username, password, endpoint, cert, isTest);
            return true;
        }

        public bool AddOptionData(string option, string value, int optionID)
        {
            db.UpdateOrAddOption(option, value, optionID);
            return true;
        }

        public bool RemoveOption(int optionID)
        {
            Option opt = db.GetOption(optionID);

            // Deletes only when the option exists with a non-zero ID; a missing option still
            // reports true.
            if(opt != null && opt.OptionID != 0){
                db.DeleteOption(opt.OptionID);
            }

            return true;
        }

        public List<KioskMiddlewareService.SalesRecords> getAllSales(DateTime since)
        {
            // Only sales strictly later than since are kept, filtered in memory over every stored
            // sale.
            var sales = from sale in db.GetAllSales()
                        where sale.TimeOfSale > since
                        select sale;

            // One upload record per TransactionID; rows of the same transaction are merged into
            // it.
            Dictionary<long, SalesRecords> records = new Dictionary<long, SalesRecords>();
            SalesRecords temp;

            foreach(Sale s in sales){
                if (records.ContainsKey(s.TransactionID))
                {
                    temp = records[s.TransactionID];
                }
                else
                {
                    temp = new SalesRecords();
                    records.Add(s.TransactionID, temp);
                    // Each new record gets the kiosk ID and takes its machine ID from the first
                    // row seen for that transaction.
                    temp.KioskID = getDeviceID();
                    temp.TransactionID = (int)s.TransactionID;
                    temp.VMS_MachineID = s.VirtualMachineID;
                    temp.Sales = new List<ProductSale>();
                }
                // The eTotal row supplies the paid amount in cents and eCashless rows become
                // product lines; rows of any other type, such as eCash, add nothing beyond the
                // record itself.
                if (s.SaleType == (int)DatabaseDataAccessV2.ESalesType.eTotal)
                {
                    temp.Amount = s.AmountPaid;
                }
                else if(s.SaleType == (int)DatabaseDataAccessV2.ESalesType.eCashless)
                {
                    bool found = false;

                    // A repeated product in one transaction only raises its quantity; price and
                    // tax come from its first row.
                    foreach (ProductSale pSale in temp.Sales)
                    {
                        if (Convert.ToString(pSale.productID) == s.ProductID)
                        {
                            pSale.quantity++;
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        ProductSale pSale = new ProductSale();                        
                        pSale.productID = int.Parse(s.ProductID);
                        pSale.quantity = 1;
                        // Unit price excludes tax: AmountPaid 165 with TaxApplied 15 gives
                        // CentsToDollars(150) as UnitPrice and CentsToDollars(15) as UnitTax.
                        pSale.UnitPrice=CurrencyUtilities.CentsToDollars (s.AmountPaid - s.TaxApplied );
                        pSale.UnitTax = CurrencyUtilities.CentsToDollars (s.TaxApplied);
                        temp.Sales.Add(pSale);
                    }
                }
            }
            // Every call records the current time as the last remote accounting date, even when no
            // sales were found.
            db.UpdateOrAddOption("LastRemoteAccountingDate", DateTime.Now.ToString(), (int)DatabaseDataAccessV2.ESetupOptions.eLastRemoteDexDate);
            return records.Values.ToList<SalesRecords>();
        }

        public int getCashSalesValue(string machID, DateTime since)
        {
            return db.getSalesValueByType(machID, DatabaseDataAccessV2.ESalesType.eCash, since);
        }

        public int getTotalSalesValue(string machID, DateTime since)
        {
            return db.getSalesValueByType(machID, DatabaseDataAccessV2.ESalesType.eTotal, since);
        }

        public int getCashlessSalesValue(string machID, DateTime since, char cashlessID)
        {
            // Cashless ID B returns zero without a query; any other ID sums the eCashless sales
            // value.
            if (cashlessID == 'B')
                return 0;
            return db.getSalesValueByType(machID, DatabaseDataAccessV2.ESalesType.eCashless, since);
        }

        public int getCashSales(string machID, DateTime since)
        {
            return db.getSalesByType(machID, DatabaseDataAccessV2.ESalesType.eCash, since);
        }

        public int getCashlessSales(string machID, DateTime since, char cashlessID)
        {
            // Same B rule as getCashlessSalesValue, here counting eCashless sales instead of
            // summing their value.
            if (cashlessID == 'B')
                return 0;
            return db.getSalesByType(machID, DatabaseDataAccessV2.ESalesType.eCashless, since);
        }

        public int getSales(string selection, string machID, DateTime since)
        {
            return db.getSalesCount(selection, machID, since);
        }

        public int getSalesValue(string selection, string machID, DateTime since)
        {
            return db.getSalesValue(selection, machID, since);
        }

        public DateTime GetLastDexDate(string machID)
        {
            return db.GetLastDexDate (machID);
        }

        public bool AddLastDexDate(DateTime time, string machID)
        {
            return db.AddLastDexDate( time, machID);
        }

        public string getCashlessSerial()
        {
            // Expects a MagstripeReader record to exist, unlike GetHardwareModel, which returns
            // empty when the record is missing.
            return db.GetHardwareInfo("MagstripeReader").SerialNumber;
        }

        public string getCashlessModel()
        {
            return db.GetHardwareInfo("MagstripeReader").Model;
        }

        public string GetHardwareModel(string type)
        {
            HardwareInfo info = db.GetHardwareInfo(type);
            if (info == null)
            {
                return string.Empty;
            }

            return info.Model;
        }

        public ServiceCredentials getFinancialService()
        {
            // Reads the credential stored under Financial_Login and repackages its username,
            // password, certificate, endpoint and test flag.
            ServiceCredential cred = db.GetServiceCredential("Financial_Login");
            return new ServiceCredentials(cred.Username, cred.Password, cred.CertificateString, cred.EndpointURL, cred.IsTest);
        }

        public int GetServiceID(string name)
        {
            return db.GetServiceID(name);
        }

        public string GetServiceEndpoint(string service)
        {
            // Returns an empty string, not null, when no credential is stored for the service.
            ServiceCredential cred = db.GetServiceCredential(service);
            if (cred == null)
            {
                return string.Empty;
            }
            else
            {
                return cred.EndpointURL;
            }
        }

        public string GetKioskID()
        {
            // Reads the DeviceID option by name and returns empty when it is absent, without the
            // MAC fallback that getDeviceID uses.
            Option option = db.GetOption("DeviceID");
            if (option == null)
            {
                return string.Empty;
            }
            else
            {
                return option.OptionValue;
            }
        }

        public int AddServiceName(string name)
        {
            return db.AddServiceName(name);
        }

        public string getDBOption(int optionID)
        {
            // Returns an empty string when the option row is missing; getTemperatureSettings
            // relies on this to keep its default offset.
            Option option = db.GetOption(optionID);

            if (option == null)
            {
                return string.Empty;
            }
            else
            {
                return option.OptionValue;
            }
        }

        public bool AddDEXEvent(string type, string message, DateTime time, int machid)
        {
            // The numeric machine ID is handed to the store as decimal text, e.g. 12 becomes "12".
            db.AddDexEvent(Convert.ToString(machid), type, time, message);
            return true;
        }

        /// <summary>
        /// Counts the events of the machine whose ID AddDEXEvent stored, e.g. "0".
        /// </summary>
        public int getDEXEventCount(string MachID, DateTime since, string type)
        {
            // Filters every stored event in memory by exact ID, exact type and a timestamp
            // strictly after since.
            var events = from le in db.GetAllDexEvents()
                         where le.TelemeterID == MachID && le.EventType == type && le.TimeStamp > since
                         select le;
      
            return events == null ? 0 : events.Count();
        }

        public string getSensorBoardPort()
        {
            // Uses the search terms stored for TemperatureSensorBoard, the same way the other port
            // lookups do.
            HardwareSearchTerms terms = getHardwareTerms("TemperatureSensorBoard");

            return getDevicePort(terms);
        }

        public TemperatureSettings[] getTemperatureSettings()
        {
            // One settings slot per sensor, SensorCount in all, and each slot gets the offset even
            // when no machine uses that sensor.
            TemperatureSettings[] allsettings = new TemperatureSettings[TemperatureSettings.SensorCount];

            string optVal = getDBOption((int)DatabaseDataAccessV2.ESetupOptions.eTempOffset);

            // Defaults to 100 when the option is empty or missing, while a non-numeric value makes
            // TryParse set it to 0.
            int offset = 100;

            if (optVal.Length > 0)
            {
                int.TryParse(optVal, out offset);
            }

            for (int i = 0; i < allsettings.Length; i++)
            {
                allsettings[i] = new TemperatureSettings();
                allsettings[i].TempOffset = offset;
            }

            foreach (Temperature dbTemp in db.GetAllTemperatures())
            {
                // Only enabled rows with a sensor ID fill a slot. TempSensorID is 1-based, so
                // sensor 1 fills slot 0, and a later row for the same sensor overwrites an earlier
                // one.
                if (dbTemp.TemperatureControlEnabled)
                {
                    TemperatureSettings settings = dbTemp.TempSensorID.HasValue ? allsettings[dbTemp.TempSensorID.Value - 1]:null;

                    if (settings == null)
                    {
                        continue;
                    }

                    // The warning uses half the stored duration and shutdown the full duration,
                    // e.g. 10 gives 5 and 10.
                    settings.WarnDuration = dbTemp.WarningDuration / 2;
                    settings.ShutdownDuration = dbTemp.WarningDuration;
                    settings.MaxTempWarn = dbTemp.MaxTempWarning;
                    settings.MaxTempShutdown = dbTemp.MaxTempShutdown;
                    settings.MachineShutdown = dbTemp.MachineShutdown;
                    settings.TemperatureControlEnabled = dbTemp.TemperatureControlEnabled;
                    settings.TempSensorID = dbTemp.TempSensorID;
                    settings.MachineID = dbTemp.VirtualMachineID;
                    // MachineName stays unset when the machine row cannot be found.
                    VirtualMachine Machine = db.GetVirtualMachine(dbTemp.VirtualMachineID);

                    if (Machine != null)
                    {
                        settings.MachineName = Machine.Name;
                    }

                }
            }

            return allsettings;
        }

        #endregion

        #region DataLayerV2 Admin Methods
        
        public bool UpdateOrAddHardwareInfo(string hwtype, string Manufacturer, string connectionType, string serial, string model, string search = "", string subsearch = "", string exclusion="")
        {
            db.UpdateOrAddHardwareInfo(hwtype, Manufacturer, connectionType,serial, model, search, subsearch, exclusion);
            return true;
        }

        public bool AddConnectionType(string type)
        {
            db.AddConnectionType(type);
            return true;
        }

        public int getHardwareTypeID(string type)
        {
            // Searches all hardware types for an exact name match and returns -1 when none
            // matches.
            HardwareType t = (from x in db.GetAllHardwareTypes()
                              where x.TypeName == type
                              select x).FirstOrDefault();
            if (t == null)
            {
                return -1;
            }
            else
            {
                return t.RecordID;
            }
        }

        public bool AddHardwareType(string type)
        {
            db.AddHardwareType(type);
            return true;
        }

        public int GetManufacturerID(string mfg)
        {
            // Searches all manufacturers for an exact name match and returns -1 when none matches.
            Manufacturer man = (from x in db.GetAllManufacturers()
                              where x.MFGName == mfg
                              select x).FirstOrDefault();
            if (man == null)
            {
                return -1;
            }
            else
            {
                return man.RecordID;
            }
        }

        public bool AddManufacturer(string mfg)
        {
            db.AddManufacturer(mfg);
            return true;
        }
        #endregion
    }
}
