// Stand-in for MagTek's reader SDK (MTSCRANET and MTLIB), which no registry serves. The reader is
// the file or FIFO that the appSettings key "MagTekReader" names: each line written there is one
// swipe, "track 2|KSN|masked track 2". The reader's serial is that file's name without extension.
// With no reader configured, or no such file, there are no swipes and the serial is empty.
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Threading;
using MTLIB;

namespace MTLIB
{
    public enum MTConnectionType { USB }

    public interface IMTCardData
    {
        string getTrack2();
        string getKSN();
        string getTrack2Masked();
    }
}

namespace MTSCRANET
{
    public class MTSCRA
    {
        public delegate void DataReceivedHandler(object sender, IMTCardData cardData);
        public event DataReceivedHandler OnDataReceived;

        private static string Device
        {
            get
            {
                string device = ConfigurationManager.AppSettings["MagTekReader"];
                return string.IsNullOrEmpty(device) || !File.Exists(device) ? null : device;
            }
        }

        // The reader file serves every connection type alike.
        public void setConnectionType(MTConnectionType type)
        {
        }

        public void openDevice()
        {
            string device = Device;
            if (device == null)
                return;
            long end = new FileInfo(device).Length;
            new Thread(() => readSwipes(device, end)) { IsBackground = true }.Start();
        }

        public string getDeviceSerial()
        {
            return Device == null ? string.Empty : Path.GetFileNameWithoutExtension(Device);
        }

        // Follows the file like "tail -f", from where it ended when the device was opened: a line
        // is a swipe once its newline has arrived.
        private void readSwipes(string device, long end)
        {
            using (var reader = new StreamReader(new FileStream(device, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                if (reader.BaseStream.CanSeek)
                    reader.BaseStream.Seek(end, SeekOrigin.Begin);
                var line = new StringBuilder();
                while (true)
                {
                    int c = reader.Read();
                    if (c == -1)
                        Thread.Sleep(50);
                    else if (c != '\n')
                        line.Append((char)c);
                    else
                    {
                        string[] fields = (line.ToString().TrimEnd('\r') + "||").Split('|');
                        line.Clear();
                        OnDataReceived?.Invoke(this, new CardData(fields[0], fields[1], fields[2]));
                    }
                }
            }
        }

        private class CardData : IMTCardData
        {
            private readonly string track2, ksn, track2Masked;
            public CardData(string track2, string ksn, string track2Masked)
            {
                this.track2 = track2;
                this.ksn = ksn;
                this.track2Masked = track2Masked;
            }
            public string getTrack2() { return track2; }
            public string getKSN() { return ksn; }
            public string getTrack2Masked() { return track2Masked; }
        }
    }
}
