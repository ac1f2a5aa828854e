/*
 * Defines a planogram entry that ties a KioskUI.Types.KioskProduct to one machine, with the price
 * and tax figures it sells at there.
 */
using VEDataTypes;

namespace KioskUI.Types
{
    /// <summary>
    /// A product at one selection of a machine's planogram.
    /// </summary>
    public class KioskPlanogramProduct : PlanogramProduct<KioskProduct>
    {
        public VirtualVendingMachine VendingMachine { get; set; }

        public KioskPlanogramProduct()
        {
        }

        /// <summary>
        /// The figures are stored exactly as passed; priceWTax is not computed from price and
        /// taxAmount, and VendingMachine is left null.
        /// </summary>
        public KioskPlanogramProduct(KioskProduct product, double price, double priceWTax, double taxAmount, int machID)
            : base(product)
        {
            Price = price;
            PriceWithTax = priceWTax;
            TaxAmount = taxAmount;
            MachineID = machID;
        }
    }
}
