/*
 * Plain data holder for a machine's ID, name and planogram.
 */
namespace DBLayerV2Utilities.Utilities
{
    public class machine
    {
        public int MachineID;
        public string MachineName;
        public planogram MachinePlanogram;
    }
}
