/*
 * Bill validator states stored as bytes; ValidatorStateEventArgs casts raw bytes straight to them.
 */
namespace VEDataTypes
{
    public enum ValidatorState : byte
    {
        Offline = 0,
        Idling = 1,
        Accepting = 2,
        Escrowed = 3,
        Stacking = 4,
        Returning = 5,
        BillJammed = 6,
        StackerFull = 7,
        AcceptorFailure = 8
    }

   
}
