/*
 * A Planogram, keyed by its ID, owns a list of PlanogramProduct slots, and each slot ties a
 * selection code, machine ID and prices to a Product. AddProduct fills the list, and Products
 * hands out copies of it. Each slot works out its cent prices from its dollar prices whenever they
 * are read.
 */
using System.Collections.Generic;
using System.Linq;

namespace VEDataTypes
{
    public class Planogram<PL,PR> where PR : Product, new() where PL:PlanogramProduct<PR>, new()
    {
        private List<PL> _products;
        /// <summary>
        /// ToArray copies the list on each read, so changing the returned array leaves the
        /// planogram unchanged; the slot objects themselves are shared.
        /// </summary>
        public virtual PL[] Products { get { return _products.ToArray(); } }
        public string PlanogramID { get; private set; }
        private Planogram() { }
        public Planogram(string ID)
        {
            PlanogramID = ID;
            _products = new List<PL>();
        }

        /// <summary>
        /// Builds the slot with the parameterless constructor that new() guarantees and appends it
        /// without checking for a repeated selection. priceWTax is stored as given, not computed.
        /// </summary>
        public PL AddProduct(string selection, PR product, double price, double priceWTax, double taxAmount, int machID)
        {
            var plProd = new PL();
            plProd.Selection = selection;
            plProd.Price = price;
            plProd.Product = product;
            plProd.TaxAmount = taxAmount;
            plProd.PriceWithTax = priceWTax;
            plProd.MachineID = machID;
            _products.Add(plProd);
            return plProd;
        }
    }

    public class PlanogramProduct<T> : iPlanogramProduct<T> where T:Product, new()
    {
        public PlanogramProduct() { }
        public virtual T Product { get; set; }
        public int MachineID { get; set; }
        public string Selection { get; set; }
        public double Price { get; set; }
        public double TaxAmount { get; set; }
        /// <summary>
        /// Computed on each read; for example, a Price of 1.25 gives 125.
        /// </summary>
        public int PriceInCents { get { return CurrencyUtilities.DollarsToCents(Price); } }
        public int PriceWithTaxInCents { get { return CurrencyUtilities.DollarsToCents(PriceWithTax); } }
        public double PriceWithTax { get; set; }
        public PlanogramProduct(T prod)
        {
            Product = prod;
            // Only this constructor sets Selection to an empty string, so a slot made with the
            // parameterless one has a null Selection.
            Selection = string.Empty; 
        }
    }

    public class Product
    {
        public Product() { }
        public Product(string name, string id, string description)
        {
            Name = name;
            ID = id;
            Description = description;
        }
        public string Name { get; protected set; }
        public string ID { get; protected set; }
        public string Description { get; protected set; }
    }
}
