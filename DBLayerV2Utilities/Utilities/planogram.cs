using System.Collections.Generic;

namespace DBLayerV2Utilities.Utilities
{
    /// <summary>
    /// Prices are in dollars, and PriceWTax equals Price plus TaxAmount.
    /// </summary>
    public class planogramProduct
    {
        public double Price;
        public double PriceWTax;// Price with Tax part of the Product cost;
        public double TaxAmount; //Tax amount that is in the Product cost
        public string ID;// this just needs a name associated with it.
        public string Name;
        public List<string> Barcodes;
        public string Selection;
        public int[] Categories;// this can be the types for the product - miscelaneous, drinks, chips, dried fruit, ect....
    }

    /// <summary>
    /// The MinTemp and MaxTemp bounds apply to a single machine's planogram.
    /// </summary>
    public class planogram
    {
        public planogramProduct[] Products;
        public int MinTemp;
        public int MaxTemp;
        public string POSID;
        public string Name;
    }
}
