/*
 * Contract for a bill validator device: callers start it, stop it, enable values, and accept or
 * reject escrowed bills, while events report inserted, escrowed and returned bills, state changes
 * and errors.
 */
using System;

namespace VEDataTypes
{
    public interface iBillValidator
    {
        event EventHandler<BillValidatorEventArgs> BillInserted;
        event EventHandler<BillValidatorEventArgs> BillEscrowed;
        event EventHandler<ValidatorStateEventArgs> ValidatorStateChanged;
        event EventHandler<EventArgs> BillReturned;
        void Start();
        void Stop();
        void HandleColdStart();
        bool EnableAll();
        bool DisableAll();
        event EventHandler<BillValidatorErrorEventArgs> ReadError;
        bool EnableValue(int value);
        bool DisableValue(int value);
        bool AcceptBill();
        bool RejectBill();
        int EscrowValue { get; }
    }
}
