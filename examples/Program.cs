// The kiosk's part of the back end: it syncs its machines from the middleware, loads their
// planograms, records one cash sale, and uploads its sales and one DEX file to the middleware.
//   Example.exe <DEX file> [kiosk ID, KIOSK-1 when left out]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBDataLayerV2;
using DBLayerV2Utilities.KioskMiddlewareService;
using DBLayerV2Utilities.Utilities;
using KioskUI.Types;
using Talmemex.FinancialManagement;
using VEDataTypes;
using VEDEXEngine;

namespace Example
{
    static class Program
    {
        static int Main(string[] args)
        {
            // The length test runs first so that args[0] is read only when an argument exists; a
            // missing path or a path with no file ends the run with exit code 2 before anything is
            // loaded or sent.
            if (args.Length < 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: Example.exe <DEX file> [kiosk ID]; no DEX file at '{0}'", args.Length > 0 ? args[0] : "");
                return 2;
            }
            // A second argument, when present, sets the kiosk ID that the option data, the DEX
            // collections and both uploads carry.
            string kioskID = args.Length > 1 ? args[1] : "KIOSK-1";
            var access = new dlDexAccess(new Logger(LoggingLevel.INFORMATION));
            // The kiosk ID that the configuration program stores.
            access.AddOptionData("DeviceID", kioskID, 100);

            access.getUpdates();
            var machines = new List<VirtualVendingMachine>();
            var products = new List<KioskPlanogramProduct>();
            // getDataFomDB fills the two lists passed in: machines, each with its plan of
            // products, and products as one flat list that supplies the items for the sale below.
            access.getDataFomDB(machines, products);
            foreach (var machine in machines)
            {
                Console.WriteLine("Machine {0} '{1}' (telemeter {2})", machine.MachineID, machine.MachineName, machine.TelemeterID);
                foreach (var entry in machine.Plan.Products)
                    Console.WriteLine("  {0,-4} {1,-20} {2,6:0.00} + {3:0.00} tax = {4:0.00}", entry.Selection, entry.Product.Name, entry.Price, entry.TaxAmount, entry.PriceWithTax);
            }
            // The sale takes the first two products, so fewer than two ends the run with exit code
            // 1, and nothing is recorded or uploaded.
            if (products.Count < 2)
            {
                Console.Error.WriteLine("The middleware gave fewer than two products for kiosk {0}.", kioskID);
                return 1;
            }

            // The transaction ID is the whole seconds since the Unix epoch in UTC, so one hour
            // after the epoch gives 3600. Two runs in the same second get the same ID. The ID
            // names the sale and, as text, both uploads.
            long transID = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            var sale = new SalesTransaction(0, DateTime.Now) { TransactionID = transID };
            // Take(2) keeps list order, so the items are the first two products that getDataFomDB
            // returned.
            foreach (var entry in products.Take(2))
                sale.addToList(new SalesItem(1, entry.Price, entry.TaxAmount, entry.Selection, entry.Product.Name, entry.Product.ID, Convert.ToString(entry.MachineID)));
            access.AddSaleData(transID, sale.SalesTotalCents, sale, DatabaseDataAccessV2.ESalesType.eCash);
            Console.WriteLine("Cash sale {0}: {1} items, total {2} cents, tax {3} cents", transID, sale.Products.Length, sale.SalesTotalCents, sale.SalesTaxCents);

            // The DEX text is wrapped twice. First it is a collection that VDIEngine turns into
            // one message string. Then that string becomes the only file of a second collection,
            // which is what UploadVDI sends.
            var dex = new vdiDEXCollection(kioskID);
            dex.DexFiles.Add(File.ReadAllText(args[0]));
            string vdi = new VDIEngine().getDex_message(Convert.ToString(transID), "VEI", kioskID, "Any", "0", "LAST", "", "1.0", new[] { dex });
            var wrapped = new vdiDEXCollection(kioskID);
            wrapped.DexFiles.Add(vdi);
            using (var client = new KioskServiceClient())
            {
                // The sales upload carries an empty DEX list, so the DEX data reaches the service
                // only through UploadVDI. getAllSales is given a moment one day back.
                Console.WriteLine("UploadSalesData replied: " + client.UploadSalesData(Convert.ToString(transID), access.getAllSales(DateTime.Now.AddDays(-1)), new List<vdiDEXCollection>(), kioskID, "1.0"));
                Console.WriteLine("UploadVDI replied: " + client.UploadVDI(Convert.ToString(transID), new List<vdiDEXCollection> { wrapped }, kioskID, "1.0"));
            }
            return 0;
        }
    }
}
