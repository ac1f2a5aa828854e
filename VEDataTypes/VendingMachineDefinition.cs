/*
 * VendingMachine pairs a machine ID with a planogram. DexableMachine exposes products, machine ID
 * and telemeter ID; its type parameters are in the reverse order to Planogram's.
 */
namespace VEDataTypes
{
    public class VendingMachine
    {
        public Planogram<PlanogramProduct<Product>, Product> Plan { get; set; }
        public int MachineID { get; set; }
        public VendingMachine() { }
    }

    public interface DexableMachine<PR,PL> where PR: Product, new() where PL: PlanogramProduct<PR>, new()
    {
        PL[] Products { get;}
        int MachineID { get; }
        string TelemeterID { get; }
    }
}
