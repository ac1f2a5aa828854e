/*
 * Connects to a MagTek card reader over USB and turns each swipe it reports into a
 * MagstripeScanned event. ConfigureDevice, which the constructor that takes an access wrapper
 * calls, must run before swipes arrive, because it creates the reader, subscribes the handler and
 * opens the device. For each swipe, the handler uppercases track 2 and the KSN and drops swipes
 * whose masked track 2 is empty. It then stamps a seconds-based transaction ID and raises the
 * event. Two static helpers convert between hex strings and byte arrays.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

using MTSCRANET;
using MTLIB;
using VEDataTypes;

namespace Talmemex.Devices.Readers.MagStripeReader
{
    public class MagTekMagnePrintScanner : iMagstripeReader
    {
        Thread trd;

        MTSCRA reader;

        public MagTekMagnePrintScanner()
        {
        }

        public string DeviceSerial
        {
            // Reads the serial from the data layer, so Access must be set first; PollDeviceForID
            // asks the reader itself.
            get { return this.Access.getCashlessSerial();}
        }

        public int ReaderType
        {
            get;
            set;
        }

        /// <summary>
        /// Reads two hex digits at each even index, so "0AFF" gives {0x0A, 0xFF}. An odd-length
        /// string throws when the last Substring runs past the end.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        public iDataLayerWrapper Access {get; set;}

        public void ConfigureDevice(iDataLayerWrapper access)
        {
            reader = new MTSCRA();
            reader.setConnectionType(MTConnectionType.USB);
            reader.OnDataReceived += new MTSCRA.DataReceivedHandler(Reader_OnDataReceived);
            reader.openDevice();

            ReaderType = 1;
            this.Access = access;
            this.Access.Log.Log(
                LoggingLevel.INFORMATION,
                LoggingType.CREDITCARD,
                EventLevel.MESSAGE,
                "Initializing Magtek Reader",
                string.Empty,
                this,
                null);
        }

        public MagTekMagnePrintScanner(iDataLayerWrapper access)
        {
            ConfigureDevice(access);

        }

        void Reader_OnDataReceived(object sender, IMTCardData cardData)
        {

            string track2 = cardData.getTrack2().ToUpper();

            string ksn = cardData.getKSN().ToUpper();

            // The length of the masked track becomes UnencryptedDataLen, and zero means no track 2
            // was read.
            int trackLen = cardData.getTrack2Masked().Length;
            if (trackLen == 0) //Nothing to do
            {
                return;
            }

            // Whole seconds since the Unix epoch, truncated by the cast, so two swipes in the same
            // second share an ID.
            long transactionID = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

            MagStripeReaderEventArgs ea = new MagStripeReaderEventArgs(
                track2,
                ksn,
                trackLen,
                transactionID,
                CardType.UNKNOWN);
            OnMagstripeScanned(ea);
            
        }


        public void Start()
        {
        }


        public void Stop()
        {
        }

        public static string ByteArrayToString(byte[] ba)
        {
            // Writes two uppercase hex digits per byte, for example {0x0A, 0xFF} gives "0AFF",
            // which reverses StringToByteArray.
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:X2}", b);
            return hex.ToString();
        }


        public event EventHandler<MagStripeReaderEventArgs> MagstripeScanned;

        protected virtual void OnMagstripeScanned(MagStripeReaderEventArgs e)
        {
            // Copies the handler to a local so it cannot become null between the check and the
            // call.
            EventHandler<MagStripeReaderEventArgs> handler = MagstripeScanned;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public string GetMetaData(iLoggerObject record)
        {
            return string.Empty;
        }


        /// <summary>
        /// Throws if ConfigureDevice has not run, because reader is still null.
        /// </summary>
        public string PollDeviceForID()
        {
            return reader.getDeviceSerial();
        }
    }
}
