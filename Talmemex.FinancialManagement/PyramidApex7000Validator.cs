/*
 * Drives a Pyramid RS-232 acceptor through the iBillValidator interface. The constructor builds a
 * shared RS232Config with an enable mask. Start creates and connects a PyramidAcceptor that
 * reports credits, escrows, errors and state changes back through this class's events. Escrow
 * reports are debounced and held until AcceptBill or RejectBill resets the escrow state.
 * Denomination changes edit the mask bits, copy the mask into the config and request an acceptor
 * reset. A mutex serializes Start, Stop, credit handling and the mask changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VEDataTypes;
using PyramidNETRS232;
using System.Threading;
using System.IO.Ports;

namespace Talmemex.FinancialManagement
{
    public class PyramidApex7000Validator : iBillValidator, iLogger
    {
        SerialPort sp = null;
        private Thread trd = null;
        private bool run = false;
        private string port = String.Empty;
        /// <summary>
        /// Built once in the constructor and reused by every PyramidAcceptor that Start creates, so
        /// the mask and escrow settings persist across a restart.
        /// </summary>
        private RS232Config config = null;

        StringBuilder totalread = new StringBuilder();
        /// <summary>
        /// The mutex can be re-entered by the thread that already holds it. This lets DisableAll
        /// call RejectBill and restart while holding it.
        /// </summary>
        Mutex mut = new Mutex();
        /// <summary>
        /// Bit n-1 enables denomination index n. 0x7F sets all seven bits, one for each index from
        /// 0x01 to 0x07.
        /// </summary>
        Byte mask = 0x7F;
        /// <summary>
        /// Maps the acceptor's bill index to a dollar value, and reverseCurrencyMap maps it back.
        /// Example: $20 is index 0x05, which is mask bit 4, or 0x10.
        /// </summary>
        Dictionary<int, int> currencyMap = new Dictionary<int, int>();
        Dictionary<int, int> reverseCurrencyMap = new Dictionary<int, int>();

        private bool billInEscrow = false;
        /// <summary>
        /// Together with billInEscrow, this timestamp filters repeated escrow reports. MinValue
        /// means no escrow report has been seen since the last accept or reject.
        /// </summary>
        private DateTime firstEscrow = DateTime.MinValue;

        PyramidAcceptor validator;

        public int EscrowValue { get; private set; }
        /// <summary>
        /// A running total of credited dollars. It is changed only by OnCredit and is not cleared
        /// by Start or Stop.
        /// </summary>
        public int Amount { get; private set; }

        private iLoggerObject Log { get; set; }

        /// <summary>
        /// Only the configuration is prepared here. No connection is made until Start.
        /// </summary>
        public PyramidApex7000Validator(bool escrowEnabled, iLoggerObject logger, string comport = "")
        {
            run = false;
            port = comport;
            Amount = 0;
            currencyMap.Add(0x01, 1);
            currencyMap.Add(0x02, 2);
            currencyMap.Add(0x03, 5);
            currencyMap.Add(0x04, 10);
            currencyMap.Add(0x05, 20);
            currencyMap.Add(0x06, 50);
            currencyMap.Add(0x07, 100);
            reverseCurrencyMap.Add(1, 0x01);
            reverseCurrencyMap.Add(2, 0x02);
            reverseCurrencyMap.Add(5, 0x03);
            reverseCurrencyMap.Add(10, 0x04);
            reverseCurrencyMap.Add(20, 0x05);
            reverseCurrencyMap.Add(50, 0x06);
            reverseCurrencyMap.Add(100, 0x07);
            config = new RS232Config(port);
            config.PollRate = 150;
            config.EnableMask = mask;
            config.IsEscrowMode = escrowEnabled;
            Log = logger;
        }

        public event EventHandler<BillValidatorEventArgs> BillInserted;
        public event EventHandler<BillValidatorEventArgs> BillEscrowed;
        public event EventHandler<BillValidatorErrorEventArgs> ReadError;
        public event EventHandler<ValidatorStateEventArgs> ValidatorStateChanged;
        public event EventHandler<EventArgs> BillReturned;

        protected virtual void onReaderError(BillValidatorErrorEventArgs e)
        {
            EventHandler<BillValidatorErrorEventArgs> handler = ReadError;
            if (handler != null)
            {
                handler(this, e);
            }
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
        /// Copies the current mask into the config and asks the acceptor to reset. It does nothing
        /// before Start or after Stop, when validator is null.
        /// </summary>
        private bool restart()
        {
            if (validator != null)
            {
                config.EnableMask = mask;  
                validator.RequestReset();
            }
            return true;
        }

        /// <summary>
        /// Each call builds a fresh acceptor from the same config, with a 60-second escrow timeout.
        /// </summary>
        public void Start()
        {
            try
            {
                mut.WaitOne();
                try
                {
                    config.EscrowTimeoutSeconds = 60;
                    validator = new PyramidAcceptor(config);
                    validator.OnCredit += OnCredit;
                    validator.OnEscrow += OnEscrow;
                    validator.OnError += Validator_OnError;
                    validator.OnStateChanged += Validator_OnStateChanged;

                    // A failure to connect is reported through ReadError.
                    validator.Connect();
                }
                catch (Exception ex)
                {
                    this.onReaderError(new BillValidatorErrorEventArgs(ex.Message));
                }
            }
            finally
            {
                mut.ReleaseMutex();
            }
        }

        void Validator_OnStateChanged(object sender, StateChangedArgs e)
        {
            EventHandler<ValidatorStateEventArgs> handler = ValidatorStateChanged;
            // The library's state is passed on as its raw byte value.
            ValidatorStateEventArgs args = new ValidatorStateEventArgs((byte)e.State);
            if (handler != null)
            {
                handler(this, args);
            }          
        }

        void Validator_OnError(object sender, ErrorArgs e)
        {
            var args = new BillValidatorErrorEventArgs(e.Error.ToString());
            this.onReaderError(args);
        }

        /// <summary>
        /// The first report after a reset only records the time and is dropped. Later reports
        /// within 500 ms of it are ignored, as are all reports while a bill is already in escrow.
        /// Example: reports at 0 ms, 200 ms and 700 ms raise BillEscrowed only for the one at 700
        /// ms.
        /// </summary>
        void OnEscrow(object sender, EscrowArgs e)
        {
            if (firstEscrow == DateTime.MinValue)
            {
                firstEscrow = DateTime.Now;
                return;
            }
            else if (billInEscrow == false)
            {
                if ((DateTime.Now - firstEscrow).TotalMilliseconds < 500)
                {
                    return;
                }
            }
            else if (billInEscrow == true)
            {
                return;
            }
            // The flag is set before the subscriber check. With no BillEscrowed handler, later
            // escrows stay blocked until AcceptBill or RejectBill clears it.
            billInEscrow = true;
            EventHandler<BillValidatorEventArgs> handler = BillEscrowed;
            if (handler != null)
            {
                // An unknown index is rejected and the flag cleared, but firstEscrow stays set, so
                // the next report after 500 ms can fire at once.
                if (currencyMap.ContainsKey(e.Index) == false)
                {
                    Log.Log(LoggingLevel.INFORMATION, LoggingType.GENERAL, EventLevel.MESSAGE, "Escrow From Validator", "invalid bill", this);
                    validator.Reject();
                    billInEscrow = false;
                    return;
                }
                EscrowValue = currencyMap[e.Index];

                Log.Log(LoggingLevel.INFORMATION, LoggingType.GENERAL, EventLevel.MESSAGE, "FIRE ESCROW_EVENT", Convert.ToString(EscrowValue), this);
                BillValidatorEventArgs args = new BillValidatorEventArgs(currencyMap[e.Index]);
                handler(this, args);
            }
        }

        /// <summary>
        /// Credits with an unknown index are dropped with no event. Known ones add their dollar
        /// value to Amount before BillInserted is raised.
        /// </summary>
        void OnCredit(object sender, CreditArgs e)
        {
            try
            {
                mut.WaitOne();
                if (currencyMap.ContainsKey(e.Index) == true)
                {
                    int amount = currencyMap[e.Index];
                    Amount += amount;
                    BillValidatorEventArgs args = new BillValidatorEventArgs(amount);
                    this.OnBillInserted(args);
                    
                }
            }
            finally
            {
                mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// The field is cleared before Dispose, so restart and RejectBill see null and skip the
        /// acceptor while it is being torn down.
        /// </summary>
        public void Stop()
        {
            try
            {
                mut.WaitOne();
                run = false;
                if (validator != null)
                {
                    PyramidAcceptor tempvalidator = validator;
                    validator = null;
                    tempvalidator.Dispose();
                }
            }
            finally
            {
                mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// value must be one of 1, 2, 5, 10, 20, 50 or 100. Any other value throws
        /// KeyNotFoundException after the mutex is released. Example: 50 gives key 0x06, so 1
        /// &lt;&lt; 5 = 0x20 is OR'd into the mask.
        /// </summary>
        public bool EnableValue(int value)
        {
            try
            {
                mut.WaitOne();
                int valuekey = reverseCurrencyMap[value];
                mask |= (Byte)(1 << (valuekey - 1));
                restart();
            }
            finally
            {
                mut.ReleaseMutex();
            }
            return true;
        }

        /// <summary>
        /// Start must have succeeded first, since validator is used without a null check. After a
        /// 500 ms wait the escrow state is cleared, so the next escrow report starts a new
        /// debounce.
        /// </summary>
        public bool AcceptBill()
        {
            Log.Log(LoggingLevel.INFORMATION, LoggingType.GENERAL, EventLevel.MESSAGE, "Call to accept", "start", this);
            validator.Stack();
            Thread.Sleep(500);
            EscrowValue = 0;
            billInEscrow = false;
            firstEscrow = DateTime.MinValue;
            return true;
        }

        /// <summary>
        /// Safe to call with no acceptor, and it clears the same escrow state as AcceptBill.
        /// </summary>
        public bool RejectBill()
        {
            validator?.Reject();
            EscrowValue = 0;
            Thread.Sleep(500);
            billInEscrow = false;
            firstEscrow = DateTime.MinValue;
            return true;
        }

        /// <summary>
        /// Example: DisableValue(1) gives key 0x01, so bit 0 is cleared and 0x7F becomes 0x7E.
        /// </summary>
        public bool DisableValue(int value)
        {
            try
            {
                mut.WaitOne();
                int valuekey = reverseCurrencyMap[value];
                mask &= (Byte)~(1 << (valuekey - 1));
                this.restart();
            }
            finally
            {
                mut.ReleaseMutex();
            }
            return true;
        }

        public bool CanDisableCurrency()
        {
            return true;
        }

        /// <summary>
        /// Clears every denomination bit and returns any bill held in escrow before resetting the
        /// acceptor with the empty mask.
        /// </summary>
        public bool DisableAll()
        {
            try
            {
                mut.WaitOne();
                mask = 0;
                this.RejectBill();
                this.restart();
            }
            finally
            {
                mut.ReleaseMutex();
            }
            return true;
        }

        /// <summary>
        /// Restores the same all-denominations mask the field starts with.
        /// </summary>
        public bool EnableAll()
        {
            try
            {
                mut.WaitOne();
                mask = 0x7F;
                restart();
            }
            finally
            {
                mut.ReleaseMutex();
            }
            return true;
        }

        public string GetMetaData(iLoggerObject record)
        {
            return String.Empty;
        }

        public void HandleColdStart()
        {

        }
    }
}
