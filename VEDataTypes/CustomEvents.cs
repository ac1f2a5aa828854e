namespace VEDataTypes
{
    /// <summary>
    /// BillValidator Event Arguments when there is an error
    /// </summary>
    public class BillValidatorErrorEventArgs
    {
        public string ErrorMessage { get; private set; }
        /// <summary>
        /// Private so an error argument cannot be built without a message.
        /// </summary>
        private BillValidatorErrorEventArgs() { }
        public BillValidatorErrorEventArgs(string msg)
        {
            ErrorMessage = msg;
        }
    }

    /// <summary>
    /// BillValidator Event Arguments that handle bill events
    /// </summary>
    public class BillValidatorEventArgs
    {
        public int Amount { get; private set; }
        /// <summary>
        /// Amount is passed through unchanged; this type does not define its unit.
        /// </summary>
        public BillValidatorEventArgs(int amount)
        {
            this.Amount = amount;
        }
    }

    /// <summary>
    /// Event arguments that handle BillValidator state changes
    /// </summary>
    public class ValidatorStateEventArgs
    {
        public ValidatorState State { get; private set; }

        /// <summary>
        /// The raw byte is cast without a range check, so a value above 8 yields an unnamed
        /// ValidatorState rather than an exception.
        /// </summary>
        public ValidatorStateEventArgs(byte state)
        {
            State = (ValidatorState) state;
        }
    }

}
