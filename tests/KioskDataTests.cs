/*
 * Checks the kiosk data layer: syncing machines and products from a stub middleware, building
 * planograms, recording and exporting sales, DEX counters, options, credentials, the hardware
 * registry, temperature settings, port lookup, uploads and bill validator choice. Every test works
 * on the shared database through db for setup and checks and through access for the calls under
 * test. Most tests clear the tables they depend on first, because state left by other tests would
 * change their counts. Sync and Sale build the middleware data and the sales that several tests
 * share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using DBDataLayerV2;
using DBLayerV2Utilities.KioskMiddlewareService;
using DBLayerV2Utilities.Utilities;
using KioskUI.Types;
using Stubs.Servers;
using Talmemex.FinancialManagement;
using VEDataTypes;
using VEDEXEngine;
using Xunit;

namespace Tests
{
    public class KioskDataTests
    {
        readonly DatabaseDataAccessV2 db = new DatabaseDataAccessV2();
        readonly dlDexAccess access = new dlDexAccess(new Logger(LoggingLevel.INFORMATION));
        static readonly DateTime LastDex = new DateTime(2026, 2, 3, 4, 5, 6);

        /// <summary>
        /// Two machines for kiosk KIOSK-T. Product 11 appears twice under the Snacks machine; the
        /// tests find it only once, at selection A1. VE_FAKE is kept apart from the sellable
        /// products.
        /// </summary>
        const string Machines = @"[{""KioskID"":""KIOSK-T"",""Machines"":[
  {""MachineID"":""101"",""MachineName"":""Snacks"",""Telemeter_ID"":""TEL-101"",""Products"":[
    {""ProductID"":11,""Name"":""Water"",""Selection"":""A1"",""Price"":1.0,""TaxAmount"":0.08,""PriceWTax"":1.08,""Barcodes"":[""0123"",""0456""]},
    {""ProductID"":11,""Name"":""Water again"",""Selection"":""A2"",""Price"":1.0,""TaxAmount"":0.08,""PriceWTax"":1.08,""Barcodes"":[""0789""]},
    {""ProductID"":12,""Name"":""VE_FAKE"",""Selection"":""Z9"",""Price"":0.5,""TaxAmount"":0,""PriceWTax"":0.5,""Barcodes"":[]}]},
  {""MachineID"":""102"",""MachineName"":""Drinks"",""Telemeter_ID"":""TEL-102"",""Products"":[
    {""ProductID"":13,""Name"":""Cola"",""Selection"":""B1"",""Price"":1.5,""TaxAmount"":0.12,""PriceWTax"":1.62,""Barcodes"":[""0999""]}]}]}]";

        /// <summary>
        /// Writes the machine list into a new temp folder, stores kioskID as option 100, then runs
        /// getUpdates against a stub middleware on port 18731. The server is disposed once
        /// getUpdates returns.
        /// </summary>
        internal static void Sync(dlDexAccess access, string kioskID)
        {
            string folder = Path.Combine(Path.GetTempPath(), "middleware-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "machines.json"), Machines);
            access.AddOptionData("DeviceID", kioskID, 100);
            using (Stubs.Servers.Program.StartMiddleware(18731, Path.Combine(folder, "machines.json"), folder))
                access.getUpdates();
        }

        void SyncWithOneStoredMachine()
        {
            db.DeleteAllVirtualMachines();
            // This stored machine shares asset ID 101 with Snacks, so the sync updates it instead
            // of adding a new one.
            db.AddVirtualmachine("Old name", "TEL-OLD", "101", LastDex, new Temperature(0, 600, 8, 12, false, true, 3));
            Sync(access, "KIOSK-T");
        }

        // Machines and products with barcodes land in the database; a stored machine keeps
        // its temperature settings and last DEX date.
        [Fact]
        public void UpdatesSyncMachinesAndProductsFromTheMiddleware()
        {
            SyncWithOneStoredMachine();

            var machines = db.GetAllVirtualMachines().OrderBy(m => m.AssetID).ToArray();
            Assert.Equal(new[] { "101:Snacks:TEL-101", "102:Drinks:TEL-102" }, machines.Select(m => m.AssetID + ":" + m.Name + ":" + m.TelemeterID));
            // The name and telemeter come from the middleware, while the stored temperature
            // settings and last DEX date are kept.
            Assert.Equal(new object[] { 600, 8, 12, true, 3, LastDex }, new object[] { machines[0].Temp.WarningDuration, machines[0].Temp.MaxTempWarning, machines[0].Temp.MaxTempShutdown, machines[0].Temp.TemperatureControlEnabled, machines[0].Temp.TempSensorID, machines[0].LastDex });
            Assert.False(machines[1].Temp.TemperatureControlEnabled);
            // A newly added machine gets no temperature control and a last DEX date of about now.
            Assert.True(machines[1].LastDex > DateTime.Now.AddMinutes(-5));
            var water = machines[0].Products.Single(p => p.ProductID == 11);
            Assert.Equal(new object[] { "Water", "A1", 1.0, 0.08, 1.08 }, new object[] { water.Name, water.Selection, water.Price, water.Tax, water.PriceWithTax });
            Assert.Equal(new[] { "0123", "0456" }, water.ProductBarcodes.Select(b => b.Barcode).OrderBy(b => b));
            Assert.Equal("0999", machines[1].Products.Single().ProductBarcodes.Single().Barcode);
        }

        [Fact]
        public void UpdatesWithoutSuccessClearNothing()
        {
            db.DeleteAllVirtualMachines();
            db.AddVirtualmachine("Kept", "TEL-1", "1", LastDex);
            // The middleware has no machines for this kiosk, and the stored machine is left as it
            // was.
            Sync(access, "NO-SUCH-KIOSK");
            Assert.Equal("Kept", db.GetAllVirtualMachines().Single().Name);
        }

        // Machines with their planograms; VE_FAKE becomes FakeProduct.
        [Fact]
        public void DataFromTheDatabaseBuildsMachinesAndPlanograms()
        {
            SyncWithOneStoredMachine();
            var machines = new List<VirtualVendingMachine>();
            var products = new List<KioskPlanogramProduct>();
            // getDataFomDB fills both lists given to it and sets access.FakeProduct.
            access.getDataFomDB(machines, products);

            var snacks = machines.Single(m => m.MachineName == "Snacks");
            Assert.Equal("TEL-101", snacks.TelemeterID);
            // The planogram ID is the machine ID as a string.
            Assert.Equal(Convert.ToString(snacks.MachineID), snacks.Plan.PlanogramID);
            // Only the A1 entry of product 11 becomes a planogram entry; the duplicate ID at A2
            // and VE_FAKE do not.
            var water = snacks.Plan.Products.Single();
            Assert.Equal(new object[] { "A1", 1.0, 1.08, 0.08, snacks.MachineID, snacks }, new object[] { water.Selection, water.Price, water.PriceWithTax, water.TaxAmount, water.MachineID, water.VendingMachine });
            Assert.Equal(new object[] { "11", "Water", "Water" }, new object[] { water.Product.ID, water.Product.Name, water.Product.Description });
            Assert.Equal(new[] { "0123", "0456" }, water.Product.Barcodes.OrderBy(b => b));
            // Water and cola make two products; VE_FAKE goes only to FakeProduct, still linked to
            // the Snacks machine.
            Assert.Equal(2, products.Count);
            Assert.Contains(water, products);
            Assert.Equal(new object[] { "Z9", 0.5, snacks, "VE_FAKE" }, new object[] { access.FakeProduct.Selection, access.FakeProduct.Price, access.FakeProduct.VendingMachine, access.FakeProduct.Product.Name });
            Assert.DoesNotContain(products, p => p.Product.Name == "VE_FAKE");
        }

        /// <summary>
        /// Two waters at 1.08 with tax and one cola at 1.62, all under machine 7: 378 cents with 28
        /// cents of tax.
        /// </summary>
        static SalesTransaction Sale(DateTime time)
        {
            var sale = new SalesTransaction(0, time);
            sale.addToList(new SalesItem(2, 1.00, 0.08, "A1", "Water", "11", "7"));
            sale.addToList(new SalesItem(1, 1.50, 0.12, "B1", "Cola", "13", "7"));
            return sale;
        }

        // A sale is recorded as a Total row and a row per unit, and exported per transaction.
        [Fact]
        public void SalesAreRecordedAndExportedForUpload()
        {
            db.DeleteAllSales();
            access.AddOptionData("DeviceID", "KIOSK-T", 100);
            var t0 = DateTime.Now.AddMinutes(-1);
            // The third sale is two days old, so the export and the counters later leave it out.
            access.AddSaleData(501, 0, Sale(t0), DatabaseDataAccessV2.ESalesType.eCashless);
            access.AddSaleData(502, 0, Sale(t0), DatabaseDataAccessV2.ESalesType.eCash);
            access.AddSaleData(400, 0, Sale(t0.AddDays(-2)), DatabaseDataAccessV2.ESalesType.eCashless);

            var rows = db.GetAllSales().Where(s => s.TransactionID == 501).ToArray();
            // A Total row with product 0 holds the whole sale, and each unit gets a row of its
            // own. The two waters give two rows of 108 cents each.
            Assert.Equal(new[] { "0:Total:378:28:3", "11:A1:108:8:1", "11:A1:108:8:1", "13:B1:162:12:1" },
                rows.Select(s => s.ProductID + ":" + s.Selection + ":" + s.AmountPaid + ":" + s.TaxApplied + ":" + s.SaleType));

            // Only sales after the given date are exported, one record per transaction. The
            // cashless sale lists its products; the cash sale has an empty list.
            var export = access.getAllSales(t0.AddDays(-1)).OrderBy(r => r.TransactionID).ToArray();
            Assert.Equal(new[] { 501, 502 }, export.Select(r => r.TransactionID));
            Assert.Equal(new[] { 378, 378 }, export.Select(r => r.Amount));
            Assert.All(export, r => Assert.Equal("KIOSK-T", r.KioskID));
            // Products are grouped with a quantity and a unit price in dollars, so the two waters
            // give quantity 2 at 1.
            Assert.Equal(new[] { "11:2:1:0.08", "13:1:1.5:0.12" }, export[0].Sales.Select(p => p.productID + ":" + p.quantity + ":" + p.UnitPrice + ":" + p.UnitTax));
            Assert.Empty(export[1].Sales);
            // Exporting moves the last remote DEX date option past t0.
            Assert.True(DateTime.Parse(access.getDBOption((int)DatabaseDataAccessV2.ESetupOptions.eLastRemoteDexDate)) > t0);
        }

        // The DEX counters.
        [Fact]
        public void DexCountersCountSalesAndEventsAfterADate()
        {
            db.DeleteAllSales();
            db.DeleteAllDexEvents();
            var t0 = DateTime.Now.AddMinutes(-1);
            access.AddSaleData(601, 0, Sale(t0), DatabaseDataAccessV2.ESalesType.eCashless);
            access.AddSaleData(602, 0, Sale(t0), DatabaseDataAccessV2.ESalesType.eCash);
            access.AddSaleData(603, 0, Sale(t0.AddDays(-2)), DatabaseDataAccessV2.ESalesType.eCash);
            var since = t0.AddDays(-1);

            // Sales 601 and 602 count and 603 is too old. The counts are units: two waters and a
            // cola make 3. The cashless sale is counted under A and none under B. The total under
            // 0 is 378 + 378 = 756.
            Assert.Equal(new[] { 378, 3, 378, 3, 0, 0, 756 }, new[] {
                access.getCashSalesValue("7", since), access.getCashSales("7", since),
                access.getCashlessSalesValue("7", since, 'A'), access.getCashlessSales("7", since, 'A'),
                access.getCashlessSalesValue("7", since, 'B'), access.getCashlessSales("7", since, 'B'),
                access.getTotalSalesValue("0", since) });
            // Selection A1 sold two units in each counted sale: 4 units at 108 cents gives 432.
            Assert.Equal(new[] { 4, 432 }, new[] { access.getSales("A1", "7", since), access.getSalesValue("A1", "7", since) });

            access.AddDEXEvent(DEXEventTypes.DEX_BILL_ADDED_5, "", t0, 0);
            access.AddDEXEvent(DEXEventTypes.DEX_BILL_ADDED_5, "", t0.AddDays(-2), 0);
            access.AddDEXEvent(DEXEventTypes.DEX_DOOR_OPEN, "", t0, 7);
            // Only events after the date count, and under the machine they were stored with: the
            // door event stored under 7 is not found under 0.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { access.getDEXEventCount("0", since, DEXEventTypes.DEX_BILL_ADDED_5),
                access.getDEXEventCount("0", since, DEXEventTypes.DEX_DOOR_OPEN), access.getDEXEventCount("7", since, DEXEventTypes.DEX_DOOR_OPEN) });

            db.DeleteAllVirtualMachines();
            db.AddVirtualmachine("M", "TEL-7", "7", LastDex);
            // AddLastDexDate returns true only when a machine with that telemeter ID exists.
            Assert.True(access.AddLastDexDate(t0, "TEL-7"));
            Assert.Equal(t0, access.GetLastDexDate("TEL-7"));
            Assert.False(access.AddLastDexDate(t0, "TEL-NONE"));
        }

        // Kiosk settings, credentials and the hardware registry.
        [Fact]
        public void SettingsCredentialsAndHardwareAdministration()
        {
            db.DeleteAllOptions();
            db.DeleteAllServiceNames();
            db.DeleteAllManufacturers();
            db.DeleteAllConnectionTypes();
            db.DeleteAllHardwareTypes();
            // With no DeviceID option, getDeviceID falls back to the MAC address of the interface
            // named Ethernet, or null if there is none.
            string mac = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.Name == "Ethernet").Select(n => n.GetPhysicalAddress().ToString()).FirstOrDefault();
            Assert.Equal(mac, access.getDeviceID());
            Assert.Equal("", access.GetKioskID());
            access.AddOptionData("DeviceID", "KIOSK-9", 100);
            Assert.Equal(new[] { "KIOSK-9", "KIOSK-9", "KIOSK-9" }, new[] { access.getDeviceID(), access.GetKioskID(), access.getDBOption(100) });
            access.RemoveOption(100);
            // Removing an option that is already gone does not throw.
            access.RemoveOption(100);
            Assert.Equal(new[] { mac, "" }, new[] { access.getDeviceID(), access.getDBOption(100) });

            access.InsertOrUpdateServiceCredential("Financial_Login", "user", "pass", "http://127.0.0.1:1/ec2", "", true);
            var fin = access.getFinancialService();
            Assert.Equal(new object[] { "user", "pass", "http://127.0.0.1:1/ec2", "", true }, new object[] { fin.Username, fin.Password, fin.Endpoint, fin.Certificate, fin.IsTest });
            Assert.Equal("http://127.0.0.1:1/ec2", access.GetServiceEndpoint("Financial_Login"));
            Assert.Equal("", access.GetServiceEndpoint("Loyalty_Login"));
            Assert.True(access.GetServiceID("Financial_Login") > 0);
            Assert.True(access.AddServiceName("Loyalty_Login") > 0);
            // A service name added without a credential still gives -1 from GetServiceID, while
            // Financial_Login, stored with a credential, has an ID.
            Assert.Equal(-1, access.GetServiceID("Loyalty_Login"));

            Assert.Equal(new[] { -1, -1, -1 }, new[] { access.getConnectionTypeID("USB+DLL"), access.getHardwareTypeID("MagStripeReader"), access.GetManufacturerID("MagTek") });
            // Registering hardware creates its connection type, hardware type and manufacturer,
            // which had no IDs before.
            access.UpdateOrAddHardwareInfo("MagStripeReader", "MagTek", "USB+DLL", "K3MT1234", "SecurMag", "POS HID");
            Assert.All(new[] { access.getConnectionTypeID("USB+DLL"), access.getHardwareTypeID("MagStripeReader"), access.GetManufacturerID("MagTek") }, id => Assert.True(id > 0));
            // An unregistered hardware type has an empty model. The cashless serial and model come
            // from the MagStripeReader entry.
            Assert.Equal(new[] { "SecurMag", "", "K3MT1234", "SecurMag" }, new[] { access.GetHardwareModel("MagStripeReader"), access.GetHardwareModel("BillValidator"), access.getCashlessSerial(), access.getCashlessModel() });
            access.AddConnectionType("RS-232");
            access.AddHardwareType("Keypad");
            access.AddManufacturer("Acme");
            Assert.All(new[] { access.getConnectionTypeID("RS-232"), access.getHardwareTypeID("Keypad"), access.GetManufacturerID("Acme") }, id => Assert.True(id > 0));
        }

        // Five sensor slots with the offset option and the enabled machines' settings.
        [Fact]
        public void TemperatureSettingsFillTheSensorSlots()
        {
            db.DeleteAllOptions();
            db.DeleteAllVirtualMachines();
            db.AddVirtualmachine("Fridge", "TEL-F", "F", LastDex, new Temperature(0, 600, 5, 9, false, true, 2));
            db.AddVirtualmachine("Off", "TEL-O", "O", LastDex, new Temperature(0, 60, 1, 2, false, false, 4));
            // getTemperatureSettings always returns five slots, whether or not a machine fills
            // them.
            var settings = access.getTemperatureSettings();

            Assert.Equal(5, settings.Length);
            Assert.All(settings, s => Assert.Equal(100, s.TempOffset));
            // The fridge has sensor 2 and lands in slot index 1. Its stored 600 gives a warning
            // duration of 300 and a shutdown duration of 600.
            var fridge = settings[1];
            Assert.Equal(new object[] { 300, 600, 5, 9, true, 2, "Fridge" }, new object[] { fridge.WarnDuration, fridge.ShutdownDuration, fridge.MaxTempWarn, fridge.MaxTempShutdown, fridge.TemperatureControlEnabled, fridge.TempSensorID, fridge.MachineName });
            Assert.Equal(db.GetAllVirtualMachines().Single(m => m.Name == "Fridge").VirtualMachineID, fridge.MachineID);
            // The machine with temperature control disabled fills no slot, so four slots stay
            // empty.
            Assert.Equal(4, settings.Count(s => !s.TemperatureControlEnabled && s.MachineName == null));

            access.AddOptionData("TempSensorOffset1", "95", 103);
            // Option 103 overrides the default offset of 100 for the first slot.
            Assert.Equal(95, access.getTemperatureSettings()[0].TempOffset);
            access.AddOptionData("TempSensorOffset1", "warm", 103);
            // A value that is not a number gives an offset of 0, not the default.
            Assert.Equal(0, access.getTemperatureSettings()[0].TempOffset);
        }

        // Device ports from the stored search terms and the Plug-and-Play device list.
        [Fact]
        public void DevicePortsAreFoundFromStoredSearchTerms()
        {
            File.WriteAllLines("pnp-devices.txt", new[] {
                "Motorola CDC USB Device (COM7)\tUSB\\VID_05E0&PID_1701\\S123",
                "USB Serial Port (COM3)\tFTDIBUS\\VID_0403+PID_6001+VESB1A\\0000",
                "USB Serial Port (COM4)\tFTDIBUS\\VID_0403+PID_6001+VESB2A\\0000",
                "USB Serial Port (COM5)\tFTDIBUS\\VID_0403+PID_6001+APEX\\0000",
                "MEI Inc. Series 2000 Bill Acceptor\tUSB\\VID_0BED&PID_1100\\1" });
            db.DeleteAllHardwareInfo();
            // Each entry holds a description and, where given, a search term matched against the
            // device list. The Motorola entry matches on its description and gives COM7.
            access.UpdateOrAddHardwareInfo("BarcodeScanner", "Motorola", "HID", "", "Motorola", "Motorola CDC USB Device");
            access.UpdateOrAddHardwareInfo("DexPort", "VEI", "USB", "", "VE1015234", "USB Serial Port", "PID_6001+VESB2");
            access.UpdateOrAddHardwareInfo("TemperatureSensorBoard", "VEI", "USB", "", "VE1015234", "USB Serial Port", "PID_6001+VESB1");
            // The Pyramid entry gives COM5, the only USB Serial Port line in the list without the
            // text PID_6001+VESB.
            access.UpdateOrAddHardwareInfo("BillValidator", "Pyramid", "USB", "", "Apex", "USB Serial Port", "", "PID_6001+VESB");

            Assert.Equal(new[] { "COM7", "COM4", "COM3", "COM5" }, new[] { access.getBarcodePort(), access.getDEXPort(), access.getSensorBoardPort(), access.getBillValidatorPort() });
            // getDEXPort also stores its result in the static dexport field.
            Assert.Equal("COM4", dlDexAccess.dexport);

            access.UpdateOrAddHardwareInfo("BillValidator", "MEI", "USB", "", "AE2812U5M", "MEI Inc. Series 2000 Bill Acceptor");
            // The MEI line matches the description but names no COM port, so the result is empty;
            // a description with no match also gives an empty result.
            Assert.Equal("", access.getBillValidatorPort());
            access.UpdateOrAddHardwareInfo("BillValidator", "MEI", "USB", "", "AE2812U5M", "No such device");
            Assert.Equal("", access.getBillValidatorPort());
        }

        // Sales and DEX files reach the middleware through its client.
        [Fact]
        public void UploadsReachTheMiddlewareAsSent()
        {
            string folder = Path.Combine(Path.GetTempPath(), "middleware-" + Guid.NewGuid());
            var sales = new List<SalesRecords> { new SalesRecords { KioskID = "KIOSK-T", TransactionID = 7, VMS_MachineID = "101", Amount = 378,
                Sales = new List<ProductSale> { new ProductSale { productID = 11, quantity = 2, UnitPrice = 1.0, UnitTax = 0.08 } } } };
            var dex = new vdiDEXCollection("DEV-1");
            dex.DexFiles.Add("DXS*1\nDXE*1*1\n");
            string salesReply, vdiReply;
            // The stub middleware stores each upload as a JSON file in folder and replies with
            // that file's content.
            using (Stubs.Servers.Program.StartMiddleware(18731, "unused.json", folder))
            using (var client = new KioskServiceClient())
            {
                salesReply = client.UploadSalesData("T-7", sales, new List<vdiDEXCollection> { dex }, "KIOSK-T", "1.0");
                vdiReply = client.UploadVDI("T-8", new List<vdiDEXCollection> { dex }, "KIOSK-T", "1.0");
            }

            Assert.Equal(File.ReadAllText(Path.Combine(folder, "sales-T-7.json")), salesReply);
            Assert.Equal(File.ReadAllText(Path.Combine(folder, "vdi-T-8.json")), vdiReply);
            Upload stored;
            using (var file = File.OpenRead(Path.Combine(folder, "sales-T-7.json")))
                stored = (Upload)new DataContractJsonSerializer(typeof(Upload)).ReadObject(file);
            Assert.Equal(new object[] { "T-7", "KIOSK-T", "1.0", "KIOSK-T", 7, "101", 378, 11, 2, 1.0, 0.08, "DEV-1", dex.DexFiles[0] },
                new object[] { stored.TransID, stored.KioskID, stored.Version, stored.Sales[0].KioskID, stored.Sales[0].TransactionID, stored.Sales[0].VMS_MachineID, stored.Sales[0].Amount,
                    stored.Sales[0].Sales[0].productID, stored.Sales[0].Sales[0].quantity, stored.Sales[0].Sales[0].UnitPrice, stored.Sales[0].Sales[0].UnitTax, stored.Dex[0].DeviceID, stored.Dex[0].DexFiles.Single() });
            // UploadVDI sends the same message type without sales, so Sales is null.
            Assert.Contains("\"Sales\":null", vdiReply);
        }

        // The bill validator driver is chosen by the stored model.
        [Fact]
        public void BillValidatorIsChosenByStoredModel()
        {
            db.DeleteAllHardwareInfo();
            // With no hardware stored there is no bill validator.
            Assert.Null(access.getBillValidator());
            access.UpdateOrAddHardwareInfo("BillValidator", "MEI", "USB", "", "AE2812U5M", "MEI Inc.");
            Assert.IsType<MeiAE2812U5MValidator>(access.getBillValidator());
            access.UpdateOrAddHardwareInfo("BillValidator", "Pyramid", "USB", "", "Spectre", "USB Serial Port");
            // A Pyramid entry gives the Pyramid driver even though its stored model is Spectre.
            Assert.IsType<PyramidApex7000Validator>(access.getBillValidator());
        }
    }
}
