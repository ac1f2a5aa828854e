/*
 * Reads barcodes from a serial port on a background thread and raises events for connecting, each
 * scan and failures. Start launches Worker, which opens the port at 9600 baud, 8 data bits, no
 * parity and one stop bit. It then polls for bytes and collects them until a carriage return or
 * line feed ends a barcode. The run flag is shared: Stop clears it, and the worker closes the port
 * after its current pass. All events fire on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VEDataTypes;

namespace Talmemex.Devices.Readers.BarcodeScanner
{
    public class ComPortScanner : iBarcodeScanner, iLogger
    {
        System.IO.Ports.SerialPort sp;
        // ------------------------------ EVENTS ---------------
        #region Scanner Events
        public event EventHandler<BarcodeScannerEventArgs> BarcodeScanned;
        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed on another
        /// thread in between cannot cause a null call. The other three raisers do the same.
        /// </summary>
        protected virtual void OnBarcodeScanned(BarcodeScannerEventArgs e)
        {
            EventHandler<BarcodeScannerEventArgs> handler = BarcodeScanned;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<BarcodeScannerEventArgs> BarcodeConnectionFailed;
        protected virtual void OnBarcodeConnectionFailed(BarcodeScannerEventArgs e)
        {
            EventHandler<BarcodeScannerEventArgs> handler = BarcodeConnectionFailed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<BarcodeScannerEventArgs> BarcodeDisconnected;
        protected virtual void OnBarcodeDisconnected(BarcodeScannerEventArgs e)
        {
            EventHandler<BarcodeScannerEventArgs> handler = BarcodeDisconnected;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<BarcodeScannerEventArgs> BarcodeConnected;
        protected virtual void OnBarcodeConnected(BarcodeScannerEventArgs e)
        {
            EventHandler<BarcodeScannerEventArgs> handler = BarcodeConnected;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
        System.Threading.Thread trd;
        bool run;


        /// <summary>
        /// Owns the port: it is created, opened and closed here, on the thread made by Start.
        /// </summary>
        void Worker()
        {
            sp = new System.IO.Ports.SerialPort();
            List<byte> barcode = new List<byte>();
            byte b;
            StringBuilder barcodestr = new StringBuilder();

            try
            {
                sp.PortName = port;
                sp.BaudRate = 9600;
                sp.Parity = System.IO.Ports.Parity.None;
                sp.StopBits = System.IO.Ports.StopBits.One;
                sp.DataBits = 8;
                // A TimeoutException from ReadByte is swallowed below, so the loop just polls
                // again.
                sp.ReadTimeout = 2000;
                sp.Open();
                BarcodeScannerEventArgs cargs = new BarcodeScannerEventArgs(null, null, "Opened");
                OnBarcodeConnected(cargs);
                run = true;
            }
            catch
            {
                // With run cleared the read loop is skipped, so BarcodeConnectionFailed is the
                // only event raised.
                run = false;
                BarcodeScannerEventArgs connectfailargs = new BarcodeScannerEventArgs(null, null, "Could not Open Port");
                OnBarcodeConnectionFailed(connectfailargs);
            }
            while (run)
            {
                try
                {
                    // Polling with a 50 ms sleep when idle keeps the loop coming back to check run
                    // instead of blocking in ReadByte.
                    if (sp.BytesToRead > 0)
                    {
                        b = (byte)sp.ReadByte();
                        // Bytes 13 and 10 are CR and LF, and either one ends a barcode. Empty
                        // buffers are skipped, so bytes 0x41 0x42 13 10 raise "AB" only once.
                        if (b == 13 || b == 10)
                        {
                            if (barcodestr.Length > 0)
                            {
                                BarcodeScannerEventArgs args = new BarcodeScannerEventArgs(barcodestr.ToString(), barcode.ToArray(), "SUCCESS");
                                // The args already hold copies of the text and bytes, so the
                                // buffers are reset before handlers run.
                                barcodestr.Length = 0;
                                barcode.Clear();
                                OnBarcodeScanned(args);
                            }

                        }
                        else
                        {
                            barcode.Add(b);
                            // Each byte becomes a char directly, with no text encoding; 0x41
                            // becomes 'A'.
                            barcodestr.Append((char)b);
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                }
                catch (TimeoutException)
                {

                }
                catch (Exception e)
                {
                    // Any other error is reported as a disconnect carrying the exception text, and
                    // Stop ends the loop so the port is closed.
                    BarcodeScannerEventArgs args = new BarcodeScannerEventArgs(null, null, e.ToString());
                    OnBarcodeDisconnected(args);
                    Stop();
                }
            }
            sp.Close();
        }

        private VEDataTypes.iDataLayerWrapper Access
        {
            get;
            set;
        }

        string port = string.Empty;

        public ComPortScanner(string comport, iDataLayerWrapper access)
        {
            run = false;
            port = comport;
            Access = access;
        }

        public void Start()
        {
            System.Threading.ThreadStart ts = new System.Threading.ThreadStart(Worker);
            trd = new System.Threading.Thread(ts);
            // The thread is a background thread, so it does not keep the process alive at exit.
            run = true;
            trd.IsBackground = true;
            trd.Start();
        }
        System.Text.StringBuilder totalread = new System.Text.StringBuilder();
        /// <summary>
        /// Only clears the flag; the worker sees it on its next pass and closes the port.
        /// </summary>
        public void Stop()
        {
            run = false;
        }

        public string GetMetaData(iLoggerObject record)
        {
            return null;
        }
    }
}
