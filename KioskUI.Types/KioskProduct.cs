using VEDataTypes;

namespace KioskUI.Types
{
    /// <summary>
    /// A product type of the kiosk, shared by every planogram entry that sells it.
    /// </summary>
    public class KioskProduct : Product
    {
        public string[] Barcodes { get; private set; }

        public void setData(string name, string id, string description, string code, string image, string[] barcodes)
        {
            Name = name;
            ID = id;
            Description = description;
            Barcodes = barcodes;
        }
    }
}
