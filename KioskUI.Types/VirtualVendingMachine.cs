using VEDataTypes;

namespace KioskUI.Types
{
    /// <summary>
    /// A vending machine served by the kiosk, with its planogram.
    /// </summary>
    public class VirtualVendingMachine
    {
        public int MachineID { get; set; }
        public string MachineName { get; set; }
        public string TelemeterID { get; set; }
        public Planogram<KioskPlanogramProduct, KioskProduct> Plan { get; set; }
    }
}
