/*
 * Exercises DatabaseDataAccessV2 table by table: virtual machines with their temperatures,
 * products, barcodes and categories, then the hardware registry, service credentials, logs,
 * options, sales and DEX events, and finally the Logger that writes logs. Each test first deletes
 * the rows it will count, so results do not depend on earlier runs. Besides round trips, the
 * assertions fix what lookups return for missing rows (null, an object with a zero ID, or an empty
 * string) and which deletes detach a row rather than remove it.
 */
using System;
using System.Linq;
using DBDataLayerV2;
using KioskUI.Types;
using VEDataTypes;
using Product = DBDataLayerV2.Product;
using Xunit;

namespace Tests
{
    public class DatabaseTests
    {
        readonly DatabaseDataAccessV2 db = new DatabaseDataAccessV2();

        /// <summary>
        /// Reads back as a warning duration of 600, warning at 8, shutdown at 12, control enabled,
        /// and the given sensor ID.
        /// </summary>
        Temperature Temp(int sensor)
        {
            return new Temperature(0, 600, 8, 12, false, true, sensor);
        }

        /// <summary>
        /// Builds a product whose code and prices are derived from the ID, with one barcode row per
        /// string; with no strings the barcode array is empty.
        /// </summary>
        Product Product(int id, string name, params string[] barcodes)
        {
            return new Product(id, 0, name, "A" + id, 1.0 + id, 0.1, 1.1 + id,
                barcodes.Select(b => new ProductBarcode(0, id, b)).ToArray());
        }

        /// <summary>
        /// Name and telemeter ID are built from the asset ID (M1 gives Machine M1 and TEL-M1). The
        /// products are then attached by asset ID, and the stored row is fetched to learn its
        /// generated VirtualMachineID; Single throws if the asset ID is used twice.
        /// </summary>
        VirtualMachine AddMachine(string asset, Temperature temp, params Product[] products)
        {
            db.AddVirtualmachine("Machine " + asset, "TEL-" + asset, asset, new DateTime(2026, 1, 1), temp);
            db.AddProducts(asset, products);
            return db.GetAllVirtualMachines().Single(m => m.AssetID == asset);
        }

        // Machines with temperature settings, products, barcodes and categories.
        [Fact]
        public void MachinesKeepTheirTemperatureProductsBarcodesAndCategories()
        {
            db.DeleteAllVirtualMachines();
            // Categories are cleared too, so the one added next is the only one.
            db.DeleteAllCategories();
            db.AddCategory(5, "Drinks");
            // The category keeps the ID it was given rather than a generated one.
            Assert.Equal(5, db.GetAllCategories().Single().CategoryID);
            var water = Product(11, "Water", "0123", "0456");
            // Categories are attached before the product is added, so AddProducts stores them with
            // it.
            water.ProductCategories = new[] { new ProductCategory(0, 11, new Category(5, "Drinks")) };
            var vm = AddMachine("M1", Temp(2), water, Product(12, "Chips"));
            AddMachine("M2", null);

            var one = db.GetVirtualMachine(vm.VirtualMachineID);
            Assert.Equal(new object[] { "Machine M1", "TEL-M1", "M1", new DateTime(2026, 1, 1) }, new object[] { one.Name, one.TelemeterID, one.AssetID, one.LastDex });
            Assert.Equal(new object[] { 600, 8, 12, true, 2 }, new object[] { one.Temp.WarningDuration, one.Temp.MaxTempWarning, one.Temp.MaxTempShutdown, one.Temp.TemperatureControlEnabled, one.Temp.TempSensorID });
            var p = one.Products.Single(x => x.ProductID == 11);
            Assert.Equal(new[] { "0123", "0456" }, p.ProductBarcodes.Select(b => b.Barcode).OrderBy(b => b));
            Assert.Equal("Drinks", p.ProductCategories.Single().Category.Name);
            // A product saved with an empty barcode array reads back with null barcodes, not an
            // empty array.
            Assert.Null(one.Products.Single(x => x.ProductID == 12).ProductBarcodes);
            Assert.Equal(2, db.GetAllVirtualMachines().Length);
            // Both machines share the same LastDex, so either order of the list passes.
            Assert.Equal(new DateTime(2026, 1, 1), db.GetAllVirtualMachines()[0].LastDex);
            // A machine added without temperature still reads back a Temp object, with control
            // disabled.
            Assert.False(db.GetAllVirtualMachines().Single(m => m.AssetID == "M2").Temp.TemperatureControlEnabled);

            // The update replaces name, telemeter ID and temperature settings together.
            db.UpdateVirtualMachine(vm.VirtualMachineID, "Renamed", "TEL-9", Temp(4));
            one = db.GetVirtualMachine(vm.VirtualMachineID);
            Assert.Equal(new object[] { "Renamed", "TEL-9", 4 }, new object[] { one.Name, one.TelemeterID, one.Temp.TempSensorID });

            db.DeleteVirtualMachine(vm.VirtualMachineID);
            // A deleted machine reads back as an object with VirtualMachineID 0, not null.
            Assert.Equal(0, db.GetVirtualMachine(vm.VirtualMachineID).VirtualMachineID);
            // Deleting the machine removes its products, their barcodes and its temperature row,
            // but the category stays.
            Assert.DoesNotContain(db.GetAllProducts(), x => x.ProductID == 11 || x.ProductID == 12);
            Assert.Empty(db.GetAllProductBarcodes(11));
            Assert.DoesNotContain(db.GetAllTemperatures(), t => t.VirtualMachineID == vm.VirtualMachineID);
            Assert.Single(db.GetAllCategories());

            // Clearing all machines also removes M2's temperature row.
            db.DeleteAllVirtualMachines();
            Assert.Empty(db.GetAllVirtualMachines());
            Assert.Empty(db.GetAllTemperatures());
        }

        [Fact]
        public void ProductsAreUpdatedAndDeletedPerMachine()
        {
            db.DeleteAllVirtualMachines();
            db.AddCategory(31, "Snacks");
            db.AddCategory(32, "Drinks");
            var tea = Product(21, "Tea", "9", "10");
            tea.ProductCategories = new[] { new ProductCategory(0, 21, new Category(31, "Snacks")), new ProductCategory(0, 21, new Category(32, "Drinks")) };
            // Tea carries two categories and two barcodes; Juice sits on a second machine to show
            // that the per-machine operations leave it alone.
            var vm = AddMachine("M3", null, tea, Product(22, "Cola"));
            var other = AddMachine("M4", null, Product(23, "Juice"));
            // The stored copy is edited; after UpdateProduct its barcodes and categories are still
            // there.
            tea = db.GetProduct(vm.VirtualMachineID, 21);
            tea.Name = "Green tea";
            tea.Price = 2.5;
            db.UpdateProduct(vm.VirtualMachineID, tea);
            db.AddProductBarcode(22, "77");

            tea = db.GetProduct(vm.VirtualMachineID, 21);
            // String sorting puts "10" before "9".
            Assert.Equal(new object[] { "Green tea", 2.5, "10 9", "Drinks Snacks" }, new object[] { tea.Name, tea.Price,
                string.Join(" ", tea.ProductBarcodes.Select(b => b.Barcode).OrderBy(b => b)), string.Join(" ", tea.ProductCategories.Select(c => c.Category.Name).OrderBy(n => n)) });
            Assert.Equal("77", db.GetAllProductBarcodes(22).Single().Barcode);
            // Looking the product up under another machine ID finds nothing and returns ProductID
            // 0.
            Assert.Equal(0, db.GetProduct(vm.VirtualMachineID + 1, 21).ProductID);

            db.DeleteAllProductBarcodes(21);
            db.DeleteAllProductCategories(21);
            Assert.Empty(db.GetAllProductBarcodes(21));
            Assert.Empty(db.GetAllProductCategories(21));
            // Removing product 22 from the machine keeps the product row with VirtualMachineID 0,
            // as the next assertions show; only 21 stays listed for the machine.
            db.DeleteVirtualMachineProduct(vm.VirtualMachineID, 22);
            Assert.Equal(new[] { 21 }, db.GetAllProducts(vm.VirtualMachineID).Select(x => x.ProductID));
            Assert.Equal(new[] { "21:" + vm.VirtualMachineID, "22:0", "23:" + other.VirtualMachineID },
                db.GetAllProducts().Where(x => x.ProductID > 20).Select(x => x.ProductID + ":" + x.VirtualMachineID));
            // Setting the machine's product list re-attaches 22 beside 21.
            db.UpdateVirtualMachineProducts(vm.VirtualMachineID, new[] { Product(21, "Tea"), Product(22, "Cola") });
            Assert.Equal(new[] { 21, 22 }, db.GetAllProducts(vm.VirtualMachineID).Select(x => x.ProductID).OrderBy(x => x));

            db.DeleteProduct(vm.VirtualMachineID, 21);
            Assert.Equal(new[] { 22 }, db.GetAllProducts(vm.VirtualMachineID).Select(x => x.ProductID));
            db.DeleteAllProducts(vm.VirtualMachineID);
            Assert.Empty(db.GetAllProducts(vm.VirtualMachineID));
        }

        // The hardware registry keeps one row per hardware type.
        [Fact]
        public void HardwareInfoIsKeptOnePerTypeWithItsLookups()
        {
            db.DeleteAllHardwareInfo();
            db.UpdateOrAddHardwareInfo("BillValidator", "MEI", "USB", "S1", "AE2812U5M", "MEI Inc.", "", "VESB");
            // A second call for the same hardware type replaces the row's manufacturer,
            // connection, serial, model and search terms.
            db.UpdateOrAddHardwareInfo("BillValidator", "Pyramid", "RS-232", "S2", "Apex", "USB Serial Port", "PID_6001", "");

            // Lookup by type name ignores case. DeviceSearchString joins the three search terms
            // with newlines, so USB Serial Port, PID_6001 and an empty term give "USB Serial
            // Port\nPID_6001\n".
            var info = db.GetHardwareInfo("billvalidator");
            Assert.Equal(new object[] { "Pyramid", "RS-232", "BillValidator", "S2", "Apex", "USB Serial Port\nPID_6001\n" },
                new object[] { info.MFG.MFGName, info.ConnType.TypeName, info.HWType.TypeName, info.SerialNumber, info.Model, info.DeviceSearchString });
            Assert.Single(db.GetAllHardwareInfo());
            // The replaced manufacturer MEI stays in the manufacturer list.
            Assert.Contains(db.GetAllManufacturers(), m => m.MFGName == "MEI");
            Assert.NotNull(db.GetConnectionType("RS-232"));
            Assert.Contains(db.GetAllHardwareTypes(), t => t.TypeName == "BillValidator");
            // An unknown type name gives null, while an unknown record ID below gives an object
            // with a null MFG.
            Assert.Null(db.GetHardwareInfo("NoSuchType"));

            int recordID = db.GetAllHardwareInfo().Single().RecordID;
            info = db.GetHardwareInfo(recordID);
            info.Model = "Apex 7000";
            // Editing a fetched row and passing it to UpdateHardwareInfo stores the new model.
            db.UpdateHardwareInfo(info);
            Assert.Equal("Apex 7000", db.GetHardwareInfo("BillValidator").Model);
            Assert.Null(db.GetHardwareInfo(recordID + 1).MFG);
            // Braces in a search term are kept as written, and two empty terms leave two bare
            // newlines.
            db.UpdateOrAddHardwareInfo("BillValidator", "Pyramid", "RS-232", "S2", "Apex", "Port {1}", "", "");
            Assert.Equal("Port {1}\n\n", db.GetHardwareInfo("BillValidator").DeviceSearchString);
        }

        // Service names and credentials.
        [Fact]
        public void ServiceCredentialsAreInsertedThenReplaced()
        {
            db.DeleteAllServiceNames();
            db.InsertOrUpdateServiceCredential("Financial_Login", "user", "pass", "http://a", "", false);
            // A second insert for the same service name replaces every field of its credential.
            db.InsertOrUpdateServiceCredential("Financial_Login", "user2", "pass2", "http://b", "CERT", true);

            var cred = db.GetServiceCredential("Financial_Login");
            Assert.Equal(new object[] { "Financial_Login", "user2", "pass2", "http://b", "CERT", true },
                new object[] { cred.NameOfService.Name, cred.Username, cred.Password, cred.EndpointURL, cred.CertificateString, cred.IsTest });
            Assert.True(db.GetAllServiceCredentials().Single().IsTest);
            Assert.True(db.GetServiceCredential(db.GetAllServiceCredentials().Single().RecordID).IsTest);
            // A missing name gives a credential whose service RecordID is 0, while
            // GetServiceCredentials returns null for it.
            Assert.Equal(0, db.GetServiceCredential("Nothing").NameOfService.RecordID);
            Assert.Null(db.GetServiceCredentials("Nothing"));

            // AddServiceName returns the new name's record ID.
            int id = db.AddServiceName("Loyalty_Login");
            Assert.Contains(db.GetAllServiceNames(), n => n.RecordID == id && n.Name == "Loyalty_Login");
            // A name that has no credential yet gives -1.
            Assert.Equal(-1, db.GetServiceID("Loyalty_Login"));
            db.AddServiceCredential("u", "p", id);
            // Once a credential exists, GetServiceID returns the same record ID as
            // GetServiceCredentials.
            Assert.Equal(db.GetServiceCredentials("Loyalty_Login").RecordID, db.GetServiceID("Loyalty_Login"));
        }

        // Logs are added, paged, sorted, counted and deleted by date.
        [Fact]
        public void LogsArePagedSortedCountedAndDeleted()
        {
            // Deleting everything before DateTime.MaxValue clears every log before the test.
            db.DeleteLogsFromDate(DateTime.MaxValue);
            var t0 = new DateTime(2026, 3, 1, 12, 0, 0);
            // The first log carries metadata and exception text; the last is added with a null
            // note.
            db.AddLog("NORMAL", "GENERAL", "CRITICAL", t0, "m1", "n1", "meta", "ex");
            db.AddLog("VERBOSE", "CREDITCARD", "EXCEPTION", t0.AddMinutes(1), "m2", "n2");
            db.AddLog("INFORMATION", "GENERAL", "WARNING", t0.AddMinutes(2), "m3", "n3");
            db.AddLog("NORMAL", "GENERAL", "MESSAGE", t0.AddMinutes(3), "m4", null);

            // Only three logs come back; the one added with a null note is missing from this list
            // and every later one.
            Assert.Equal(3, db.GetAllLogs().Length);
            // CRITICAL and EXCEPTION both count as critical (m1 and m2); WARNING is counted
            // separately.
            Assert.Equal(2, db.GetCriticalLogCount());
            Assert.Equal(1, db.GetWarningLogCount());

            // The first argument skips records and the second limits the count. With the last flag
            // set the order is newest first: from m3, m2, m1, skipping one and taking two gives
            // m2, m1, while TotalRecords still counts all three.
            var page = db.GetAllLogs(1, 2, false, false, false, true);
            Assert.Equal(3, page.TotalRecords);
            Assert.Equal(new[] { "m2", "m1" }, page.Logs.Select(l => l.Message));
            // The order m3, m1, m2 follows their log levels INFORMATION, NORMAL, VERBOSE
            // alphabetically.
            Assert.Equal(new[] { "m3", "m1", "m2" }, db.GetAllLogs(0, 10, true, false, false, false, true).Logs.Select(l => l.Message));
            Assert.Equal(new[] { "m3" }, db.GetAllLogs(0, 1, false, false, true, false).Logs.Select(l => l.Message));
            // Skipping past the end returns one log with an empty message rather than an empty
            // list.
            Assert.Equal("", db.GetAllLogs(10, 5, false, false, false, true).Logs.Single().Message);
            // Without the last flag the order is oldest first, so skipping one of m1, m2, m3 gives
            // m2, m3.
            Assert.Equal(new[] { "m2", "m3" }, db.GetAllLogs(1, 5, false, false, false, false).Logs.Select(l => l.Message));

            var first = db.GetAllLogs().Single(l => l.Message == "m1");
            Assert.Equal(new object[] { "meta", "ex", t0 }, new object[] { db.GetLog(first.RecordID).Metadata, db.GetLog(first.RecordID).ExceptionData, db.GetLog(first.RecordID).Timestamp });
            // An unknown ID gives a log with an empty message, not null.
            Assert.Equal("", db.GetLog(Guid.NewGuid()).Message);

            // Only logs older than the date are deleted: m1 at t0 goes, and m2, exactly at t0 plus
            // one minute, stays.
            db.DeleteLogsFromDate(t0.AddMinutes(1));
            Assert.Equal(new[] { "m2", "m3" }, db.GetAllLogs().Select(l => l.Message).OrderBy(m => m));

            // DeleteAllLogs sends T-SQL TRUNCATE, which SQLite refuses; the error is handled and
            // the rows stay.
            db.DeleteAllLogs();
            Assert.Equal(2, db.GetAllLogs().Length);
        }

        // Options by id and by name.
        [Fact]
        public void OptionsAreReadByIdAndByName()
        {
            db.DeleteAllOptions();
            db.AddOption(100, "DeviceID", "KIOSK-1");
            db.UpdateOrAddOption("SendDEXData", "TRUE", 106);
            // The second call for option 106 replaces its value.
            db.UpdateOrAddOption("SendDEXData", "FALSE", 106);
            // Adding another row under ID 100 does not change what ID 100 returns.
            db.AddOption(100, "Duplicate", "x");

            Assert.Equal("KIOSK-1", db.GetOption(100).OptionValue);
            // Name lookup ignores case.
            Assert.Equal("KIOSK-1", db.GetOption("deviceid").OptionValue);
            Assert.Equal("FALSE", db.GetOption(106).OptionValue);
            // A missing ID gives null, but a missing name gives an option with ID 0.
            Assert.Null(db.GetOption(101));
            Assert.Equal(0, db.GetOption("Missing").OptionID);

            db.UpdateOption(new Option(106, "DeviceID", "2"));
            Assert.Equal(0, db.GetOption("DeviceID").OptionID);
            db.DeleteOption(100);
            // After deleting ID 100 only 106 is left, so no row under ID 100 remains.
            Assert.Equal(new[] { 106 }, db.GetAllOptions().Select(o => o.OptionID));
        }

        // Sales counted and summed by type and by selection after a date; DEX events and dates.
        [Fact]
        public void SalesAreCountedAndSummedAfterADate()
        {
            db.DeleteAllSales();
            var t0 = new DateTime(2026, 5, 1, 8, 0, 0);
            // Rows for "7" are a 300 total and two 150 A1 sales, cash at t0 and cashless an hour
            // later; "8" has one cash sale.
            db.AddSale(0, "7", "Total", 300, 20, t0, (int)DatabaseDataAccessV2.ESalesType.eTotal, 1);
            db.AddSale(11, "7", "A1", 150, 10, t0, (int)DatabaseDataAccessV2.ESalesType.eCash, 1);
            db.AddSale(11, "7", "A1", 150, 10, t0.AddHours(1), (int)DatabaseDataAccessV2.ESalesType.eCashless, 2);
            db.AddSale(12, "8", "A1", 99, 0, t0.AddHours(1), (int)DatabaseDataAccessV2.ESalesType.eCash, 3);

            Assert.Equal(4, db.GetAllSales().Length);
            // Only rows after the date count: one second before t0 finds the cash sale, and t0
            // itself finds none.
            Assert.Equal(1, db.getSalesByType("7", DatabaseDataAccessV2.ESalesType.eCash, t0.AddSeconds(-1)));
            Assert.Equal(0, db.getSalesByType("7", DatabaseDataAccessV2.ESalesType.eCash, t0));
            Assert.Equal(300, db.getSalesValueByType("7", DatabaseDataAccessV2.ESalesType.eTotal, t0.AddSeconds(-1)));
            Assert.Equal(0, db.getSalesValueByType("9", DatabaseDataAccessV2.ESalesType.eTotal, t0.AddSeconds(-1)));
            // Both A1 sales for "7" are summed, 150 + 150 = 300, whatever their type; the A1 sale
            // under "8" is left out.
            Assert.Equal(300, db.getSalesValue("A1", "7", t0.AddSeconds(-1)));
            // After t0 only the cashless sale an hour later remains, so the count is 1.
            Assert.Equal(1, db.getSalesCount("A1", "7", t0));

            var sale = db.GetAllSales().Single(s => s.TransactionID == 3);
            sale.Selection = "B5";
            // The row is matched by its transaction ID and the new selection is stored.
            db.UpdateSale(sale);
            Assert.Equal("B5", db.GetAllSales().Single(s => s.TransactionID == 3).Selection);
        }

        [Fact]
        public void DexEventsAndLastDexDates()
        {
            db.DeleteAllDexEvents();
            // Machines are cleared so TEL-M5 names exactly one machine.
            db.DeleteAllVirtualMachines();
            var t0 = new DateTime(2026, 6, 1);
            db.AddDexEvent("TEL-1", DEXEventTypes.DEX_DOOR_OPEN, t0, "door");
            // DEX_DOOR_OPEN is stored and read back as the text DOOR_OPEN.
            Assert.Equal(new object[] { "TEL-1", "DOOR_OPEN", t0, "door" }, db.GetAllDexEvents().Select(e => new object[] { e.TelemeterID, e.EventType, e.TimeStamp, e.Message }).Single());

            AddMachine("M5", null);
            // Returns true when a machine has that telemeter ID, and the date is then read back
            // for it.
            Assert.True(db.AddLastDexDate(t0.AddDays(1), "TEL-M5"));
            Assert.Equal(t0.AddDays(1), db.GetLastDexDate("TEL-M5"));
            // An unknown telemeter ID returns false, and its date reads as DateTime.MinValue.
            Assert.False(db.AddLastDexDate(t0, "TEL-NONE"));
            Assert.Equal(DateTime.MinValue, db.GetLastDexDate("TEL-NONE"));
        }

        /// <summary>
        /// A log source whose metadata text ends up in the record's Metadata.
        /// </summary>
        class Source : iLogger
        {
            public string GetMetaData(iLoggerObject record)
            {
                return "source metadata";
            }
        }

        // The logger writes records within its level to tblLogs.
        [Fact]
        public void LoggerWritesRecordsWithinItsLevel()
        {
            db.DeleteLogsFromDate(DateTime.MaxValue);
            var logger = new Logger(LoggingLevel.INFORMATION);
            // At level INFORMATION the logger keeps this INFORMATION record and drops the VERBOSE
            // one after it.
            logger.Log(LoggingLevel.INFORMATION, LoggingType.CREDITCARD, EventLevel.WARNING, "kept", "note", new Source(), new InvalidOperationException("boom"));
            logger.Log(LoggingLevel.VERBOSE, LoggingType.GENERAL, EventLevel.MESSAGE, "dropped", "note");
            // Raising the level to VERBOSE lets the VERBOSE record through; lowering it to NORMAL
            // then drops an INFORMATION one.
            logger.SetLogLevel(LoggingLevel.VERBOSE);
            logger.Log(LoggingLevel.VERBOSE, LoggingType.GENERAL, EventLevel.MESSAGE, "verbose", "note");
            logger.SetLogLevel(LoggingLevel.NORMAL);
            logger.Log(LoggingLevel.INFORMATION, LoggingType.GENERAL, EventLevel.MESSAGE, "dropped", "note");

            var logs = db.GetAllLogs();
            Assert.Equal(new[] { "kept", "verbose" }, logs.Select(l => l.Message).OrderBy(m => m));
            var kept = logs.Single(l => l.Message == "kept");
            // Enum values are stored by name, and the metadata comes from the source passed in.
            Assert.Equal(new[] { "INFORMATION", "CREDITCARD", "WARNING", "note", "source metadata" }, new[] { kept.LogLevel, kept.LogType, kept.EventLevel, kept.Note, kept.Metadata });
            // The exception is stored as text containing its full type name and message.
            Assert.Contains("System.InvalidOperationException: boom", kept.ExceptionData);
            // A record logged without an exception has empty exception text.
            Assert.Equal("", logs.Single(l => l.Message == "verbose").ExceptionData);
        }
    }
}
