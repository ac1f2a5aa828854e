/*
 * Settable product, selection and prices for one planogram slot; PlanogramProduct implements it.
 */
namespace VEDataTypes
{
    public interface iPlanogramProduct<T>
    {
        T Product { get; set; }
    
        string Selection { get; set; }

        double Price { get; set; }

        double TaxAmount { get; set; }
        
        double PriceWithTax { get; set;}
    }
}
