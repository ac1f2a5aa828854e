/*
 * Checks how the VDI engine wraps DEX files into a VDITransaction XML message, how sales
 * transactions total prices and tax in cents, how CurrencyUtilities rounds, and how a planogram
 * adds entries. Wrap builds one collection of two DEX files and passes the chosen set name to
 * getDex_message. The tests read the result back through XPath and compare attributes and text.
 */
using System;
using System.Linq;
using System.Xml;
using Talmemex.FinancialManagement;
using VEDataTypes;
using VEDEXEngine;
using Xunit;

namespace Tests
{
    public class DexAndSalesTests
    {
        const string Dex1 = "DXS*VEI0000001*VA*V0/6*1\r\nID1*123\r\nDXE*1*1\r\n";
        /// <summary>
        /// The second file holds characters that must be escaped in XML; comparing InnerText below
        /// shows they come back unchanged.
        /// </summary>
        const string Dex2 = "DXS*VEI0000002*VA*V0/6*1\r\nID1*456<&>\r\nDXE*1*1\r\n";

        /// <summary>
        /// Loads the message into an XmlDocument so a malformed message fails the test at once.
        /// </summary>
        static XmlDocument Wrap(string set)
        {
            var collection = new vdiDEXCollection("DEV-1");
            collection.DexFiles.Add(Dex1);
            collection.DexFiles.Add(Dex2);
            var doc = new XmlDocument();
            doc.LoadXml(new VDIEngine().getDex_message("T-1", "P-1", "C-1", "ignored", "9", set, "", "9.9", new[] { collection }));
            return doc;
        }

        // ALL wraps every DEX file, FIRST the earliest, LAST the most recent.
        [Theory]
        [InlineData("ALL", new[] { Dex1, Dex2 })]
        [InlineData("FIRST", new[] { Dex1 })]
        [InlineData("LAST", new[] { Dex2 })]
        [InlineData("last", new[] { Dex1, Dex2 })]
        public void VdiWrapsTheChosenDexFiles(string set, string[] expected)
        {
            // The lower-case last falls back to all files, so the set names are matched
            // case-sensitively.
            var doc = Wrap(set);
            var transaction = doc.DocumentElement;
            Assert.Equal("VDITransaction", transaction.Name);
            Assert.Equal("T-1", transaction.GetAttribute("TransactionID"));
            Assert.Equal("C-1", transaction.GetAttribute("CustomerID"));
            Assert.Equal("Any", transaction.GetAttribute("ApplicationID"));
            // The DEXList count is one: it counts collections, not DEX files.
            Assert.Equal("1", ((XmlElement)doc.SelectSingleNode("//DEXList")).GetAttribute("RecordsCount"));
            Assert.Equal("DEV-1", ((XmlElement)doc.SelectSingleNode("//DexTransmission")).GetAttribute("DeviceID"));
            var collection = (XmlElement)doc.SelectSingleNode("//DexCollection");
            Assert.Equal(expected.Length.ToString(), collection.GetAttribute("RecordsCount"));
            var dexes = doc.SelectNodes("//DEX").Cast<XmlElement>().ToArray();
            Assert.Equal(expected, dexes.Select(d => d["RawDEX"].InnerText).ToArray());
            // FileSize is the length in characters of the raw DEX text.
            Assert.All(dexes, d => Assert.Equal(d["RawDEX"].InnerText.Length.ToString(), d.GetAttribute("FileSize")));
        }

        [Fact]
        public void LastOfAnEmptyCollectionWritesNoDex()
        {
            var doc = new XmlDocument();
            // LAST on a collection without files writes a count of 0 and no DEX element, without
            // throwing.
            doc.LoadXml(new VDIEngine().getDex_message("T", "P", "C", "", "", "LAST", "", "", new[] { new vdiDEXCollection() }));
            Assert.Equal("0", ((XmlElement)doc.SelectSingleNode("//DexCollection")).GetAttribute("RecordsCount"));
            Assert.Null(doc.SelectSingleNode("//DEX"));
        }

        // Totals and tax are summed in dollars and rounded once, then given in cents.
        [Fact]
        public void SaleTotalsTaxAndMetadataInCents()
        {
            var sale = new SalesTransaction(42, new DateTime(2026, 1, 2));
            // Each unit costs 1.50 + 0.12 = 1.62, so three come to 4.86. The gum adds 0.295,
            // giving 5.155, which rounds to 5.16 or 516 cents. Tax is 0.36 + 0.005 = 0.365, which
            // rounds to 37 cents.
            sale.addToList(new SalesItem(3, 1.50, 0.12, "A1", "Chips", "7", "M1"));
            sale.addToList(new SalesItem(1, 0.29, 0.005, "B2", "Gum", "8", "M1"));

            Assert.Equal(3 * 1.62, sale.Products[0].TotalSale, 10);
            Assert.Equal(516, sale.SalesTotalCents);
            Assert.Equal(5.16, sale.SalesTotalDollars);
            Assert.Equal(37, sale.SalesTaxCents);
            string meta = sale.GetMetaData(null);
            Assert.Contains("Transaction ID: 42", meta);
            Assert.Contains("Total Sale: 516", meta);
            Assert.Contains("Chips | Total Charged: 4.86 | Quantity: 3", meta);
        }

        [Fact]
        public void CurrencyRoundsMidpointsAwayFromZero()
        {
            Assert.Equal(29, CurrencyUtilities.DollarsToCents(0.29));
            // -0.025 dollars rounds away from zero to -3 cents, not toward it to -2.
            Assert.Equal(-3, CurrencyUtilities.DollarsToCents(-0.025));
            Assert.Equal(1.5, CurrencyUtilities.CentsToDollars(150));
            Assert.Equal(2.35, CurrencyUtilities.Round(2.345));
            Assert.Equal(-2.35, CurrencyUtilities.Round(-2.345));
        }

        [Fact]
        public void PlanogramAddsEntriesWithCentPrices()
        {
            var plan = new Planogram<PlanogramProduct<Product>, Product>("P1");
            var product = new Product("Water", "9", "Still water");
            var entry = plan.AddProduct("C3", product, 1.25, 1.35, 0.10, 4);
            // Adding the same selection again makes a second entry instead of merging it with the
            // first.
            plan.AddProduct("C3", product, 1.25, 1.35, 0.10, 4);
            entry.Price = 0.29;

            Assert.Equal(2, plan.Products.Length);
            Assert.Same(entry, plan.Products[0]);
            // 0.29 times 100 is slightly below 29 as a double, so the conversion to cents must
            // round, not truncate, to give 29.
            Assert.Equal(29, plan.Products[0].PriceInCents);
            Assert.Equal(135, entry.PriceWithTaxInCents);
            Assert.Equal(new object[] { "C3", 4, 0.10, product }, new object[] { entry.Selection, entry.MachineID, entry.TaxAmount, entry.Product });
        }
    }
}
