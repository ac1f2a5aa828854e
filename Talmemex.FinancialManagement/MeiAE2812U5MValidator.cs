/*
 * Drives an MPOST bill acceptor through the iBillValidator interface. The constructor hooks the
 * acceptor's escrow, stacked and returned events and stores the port, Start opens the port, and
 * EnableAll turns acceptance on. Escrowed and stacked bills are read from the acceptor's current
 * Bill value and raised as BillEscrowed and BillInserted. AcceptBill and RejectBill then stack or
 * return the bill held in escrow.
 */
using System;
using VEDataTypes;
using System.Threading;
using MPOST;

namespace Talmemex.FinancialManagement
{
    public class MeiAE2812U5MValidator : iBillValidator, iLogger
    {
        private MPOST.Acceptor validator;
        /// <summary>
        /// When true, Start sets AutoStack off, so each bill waits in escrow until AcceptBill or
        /// RejectBill is called.
        /// </summary>
        private bool escrowEnabled;
        public int EscrowValue { get; private set; }

        private iLoggerObject Log { get; set; }
        public event EventHandler<BillValidatorEventArgs> BillEscrowed;
        public event EventHandler<BillValidatorEventArgs> BillInserted;
        public event EventHandler<ValidatorStateEventArgs> ValidatorStateChanged;
        public event EventHandler<BillValidatorErrorEventArgs> ReadError;
        public event EventHandler<EventArgs> BillReturned;

        /// <summary>
        /// Nothing is opened here, so Start must be called before the acceptor can report bills.
        /// </summary>
        public MeiAE2812U5MValidator(bool escrowMode, string port)
        {
            validator = new MPOST.Acceptor();

            // used for validator events
            validator.OnEscrow += new MPOST.EscrowEventHandler(Validator_OnEscrow);
            validator.OnStackedWithDocInfo += new StackedWithDocInfoEventHandler(Validator_OnStackedWithDocInfo);
            validator.OnReturned += new ReturnedEventHandler(Validator_OnReturned);

            escrowEnabled = escrowMode;
            // The port is kept until Start passes it to validator.Open.
            comPort = port;
        }

        void Validator_OnReturned(object sender, EventArgs e)
        {
            if (BillReturned != null)
            {
                BillReturned(this, e);
            }
        }

        private string comPort { get; set; }

        /// <summary>
        /// The value comes from validator.Bill, not from the event arguments, so it reflects
        /// whatever bill the acceptor reports at the moment the handler runs.
        /// </summary>
        void Validator_OnStackedWithDocInfo(object sender, StackedEventArgs e)
        {
            int bill = (int)validator.Bill.Value;
            OnBillInserted(new BillValidatorEventArgs(bill));
        }

        protected virtual void OnBillInserted(BillValidatorEventArgs e)
        {
            EventHandler<BillValidatorEventArgs> handler = BillInserted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// EscrowValue is stored before the event is raised, so a handler can read it during the
        /// callback.
        /// </summary>
        void Validator_OnEscrow(object sender, EventArgs e)
        {
            int bill = (int)validator.Bill.Value;
            EscrowValue = bill;
            OnEscrow(this, bill);
        }

        /// <summary>
        /// Nothing is logged or raised when no handler is subscribed. The log entry is written only
        /// when Log is also non-null.
        /// </summary>
        private void OnEscrow(object sender, int amount)
        {
            EventHandler<BillValidatorEventArgs> handler = BillEscrowed;
            if (handler != null)
            {
                if (Log != null)
                {
                    Log.Log(LoggingLevel.INFORMATION, LoggingType.GENERAL, EventLevel.MESSAGE, "FIRE ESCROW_EVENT", Convert.ToString(amount), this);
                }
                BillValidatorEventArgs e = new BillValidatorEventArgs(amount);
                handler(this, e);
            }
        }

        /// <summary>
        /// Always returns true. It does not check whether escrow mode is on or whether a bill is
        /// actually in escrow.
        /// </summary>
        public bool AcceptBill()
        {
            // accepts only the bill in escrow
            validator.EscrowStack();
            return true;
        }

        /// <summary>
        /// Returns false only when setting EnableAcceptance throws. EnableAll has no such catch, so
        /// an exception there reaches the caller.
        /// </summary>
        public bool DisableAll()
        {
            // disables validator acceptance, used to stop accepting bills into the unit
            try 
            {
                validator.EnableAcceptance = false;
            } 
            catch (Exception) 
            { 
                return false;
            }
            return true;
        }

        public bool EnableAll()
        {
            // reenables validator to accept bills, used to turn the unit back on
            validator.EnableAcceptance = true;
            return true;
        }

        /// <summary>
        /// With escrow mode off, bills are stacked automatically and there is nothing to return, so
        /// the call does nothing but still returns true.
        /// </summary>
        public bool RejectBill()
        {
            // rejects the bill in escrow
            if (escrowEnabled == true)
            {
                validator.EscrowReturn();
            }
            return true;
        }

        /// <summary>
        /// If Open throws, AutoStack is never set and the message goes to ReadError instead.
        /// Acceptance stays off until EnableAll is called.
        /// </summary>
        public void Start()
        {
            try
            {
                // attempts to open connection to the bill validator, but doesn't enable acceptance before it gets contacted
                validator.Open(comPort);
                Thread.Sleep(500);
                // sets unit to hold in escrow, or accepted after input
                validator.AutoStack = !escrowEnabled;
            }
            catch (Exception ex) 
            { 
                if (ReadError != null)
                {
                    ReadError(this, new BillValidatorErrorEventArgs(ex.Message));
                }
            }
        }

        public void Stop()
        {
            // atempts to stop acceptance of bills
            DisableAll();
        }

        public string GetMetaData(iLoggerObject record)
        {
            return String.Empty;
        }

        /// <summary>
        /// This acceptor has no per-denomination control here. EnableValue and DisableValue change
        /// nothing and always report success.
        /// </summary>
        public bool EnableValue(int value)
        {
            return true;
        }

        public bool DisableValue(int value)
        {
            return true;
        }

        /// <summary>
        /// Opens the port, turns acceptance off and closes it again. The acceptor is left closed,
        /// so Start must be called again before it can take bills.
        /// </summary>
        public void HandleColdStart()
        {
            // attempts to handle a cold boot
            Start();
            Stop();
            validator.Close();
        }
    }
}
