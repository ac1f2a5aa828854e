/*
 * Models a sale as a list of line items. Each SalesItem derives its totals from quantity, unit
 * price and unit tax. SalesTransaction sums those totals over its items, rounds the sum once with
 * CurrencyUtilities, and gives it in dollars or cents. It also writes a text summary of the sale
 * for logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VEDataTypes;

namespace Talmemex.FinancialManagement
{
    /// <summary>
    /// Values are fixed by the constructor. The totals are computed each time they are read, not
    /// stored.
    /// </summary>
    public class SalesItem
    {
        public string ID { get; private set; }
        public string SalesIdentifier { get; private set; }
        public string Description { get; private set; }
        public double UnitPrice { get; private set; }
        public string MachineID { get; private set; }
        public double UnitTax { get; private set; }

        /// <summary>
        /// The price of one unit with its tax included.
        /// </summary>
        public double UnitTotal
        {
            get
            {
                return (this.UnitTax + this.UnitPrice);
            }
        }

        public double TotalTax
        {
            get
            {
                return (Quantity * UnitTax);
            }
        }

        public double TotalPrice
        {
            get
            {
                return (Quantity * UnitPrice);
            }
        }

        public double TotalSale
        {
            get
            {
                // Example: Quantity 3, UnitPrice 1.25 and UnitTax 0.10 give UnitTotal 1.35, so
                // TotalSale is about 4.05. The result is not rounded here.
                return (Quantity * UnitTotal);
            }
        }

        public int Quantity { get; private set; }
        public string LocationID { get; private set; }

        public SalesItem(int quantity, double price, double tax, string salesidentifier, string description, string id, string locationID)
        {
            Quantity = quantity;
            UnitPrice = price;
            UnitTax = tax;
            SalesIdentifier = salesidentifier;
            ID = id;
            Description = description;
            LocationID = locationID;
        }
    }

    public class SalesTransaction : VEDataTypes.iLogger
    {
        List<SalesItem> salesList = new List<SalesItem>();
        public SalesTransaction()
        {

        }

        /// <summary>
        /// The id is taken as an int but stored in a long property.
        /// </summary>
        public SalesTransaction(int transactionID, DateTime time)
        {
            TransactionID = transactionID;
            this.SaleTime = time;
        }

        public DateTime SaleTime { get; set; }
        public long TransactionID { get; set; }
        /// <summary>
        /// Returns a new array each time, so changing that array does not change the transaction's
        /// items.
        /// </summary>
        public SalesItem[] Products
        {
            get { return salesList.ToArray();  }
        }

        /// <summary>
        /// Item totals are summed unrounded and rounded only once at the end. An empty list gives
        /// 0.
        /// </summary>
        public double SalesTotalDollars
        {
            get
            {
                double ret = 0;
                foreach (SalesItem item in salesList)
                {
                    ret += item.TotalSale;
                }
                ret = VEDataTypes.CurrencyUtilities.Round(ret);
                return ret;
            }
        }

        /// <summary>
        /// There is no duplicate check, so adding the same item twice counts it twice in every
        /// total.
        /// </summary>
        public void addToList(SalesItem newItem)
        {
            salesList.Add(newItem);
        }

        public string GetMetaData(iLoggerObject record)
        {
            StringBuilder returnString = new StringBuilder();
            returnString.Append("Transaction ID: ");
            returnString.Append(this.TransactionID);
            returnString.AppendLine();
            returnString.Append("Total Sale: ");
            // The header shows the rounded total in cents, while each line below shows that item's
            // unrounded TotalSale in dollars.
            returnString.Append(this.SalesTotalCents);
            returnString.AppendLine();
            foreach (SalesItem item in salesList)
            {
                returnString.Append(item.Description);
                returnString.Append(" | Total Charged: ");
                returnString.Append(item.TotalSale);
                returnString.Append(" | Quantity: ");
                returnString.Append(item.Quantity);
                returnString.AppendLine();
            }
            return returnString.ToString();
        }

        /// <summary>
        /// Tax is summed and rounded in dollars first, then converted to cents.
        /// </summary>
        public int SalesTaxCents
        {
            get
            {
                double ret = 0;
                foreach (SalesItem item in salesList)
                {
                    ret += item.TotalTax;
                }
                ret = VEDataTypes.CurrencyUtilities.Round(ret);
                return VEDataTypes.CurrencyUtilities.DollarsToCents(ret);
            }
        }

        /// <summary>
        /// Uses the same sum and rounding as SalesTotalDollars, converted to cents. Example: items
        /// totalling 4.05 dollars give 405 cents.
        /// </summary>
        public int SalesTotalCents
        {
            get
            {
                double ret = 0;
                foreach (SalesItem item in salesList)
                {
                    ret += item.TotalSale;
                }
                ret = VEDataTypes.CurrencyUtilities.Round(ret);
                return VEDataTypes.CurrencyUtilities.DollarsToCents(ret);
            }
        }
    }
}
