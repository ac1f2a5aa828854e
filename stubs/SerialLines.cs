// Shared by the MEI and Pyramid acceptor stand-ins: a serial port that carries one plain text line
// per message, read on a background thread.
using System;
using System.IO.Ports;
using System.Threading;

namespace Stubs
{
    internal class SerialLines
    {
        private readonly SerialPort port;

        public SerialLines(string portName, Action<string[]> received)
        {
            port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One) { NewLine = "\n", ReadTimeout = 200 };
            port.Open();
            new Thread(() =>
            {
                while (port.IsOpen)
                {
                    try { received(port.ReadLine().Trim().Split(' ')); }
                    catch (TimeoutException) { }
                    catch (Exception) { return; }
                }
            }) { IsBackground = true }.Start();
        }

        public void Send(string line)
        {
            port.Write(line + "\n");
        }

        public void Close()
        {
            port.Close();
        }
    }
}
