// Shared by the MEI and Pyramid acceptor stand-ins: a serial port that carries one plain text line
// per message, read on a background thread until the port is closed or the device hangs up.
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace Stubs
{
    internal class SerialLines
    {
        private readonly SerialPort port;

        public SerialLines(string portName, Action<string[]> received)
        {
            port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 200 };
            port.Open();
            new Thread(() =>
            {
                var line = new StringBuilder();
                var buffer = new byte[256];
                while (port.IsOpen)
                {
                    int count;
                    try { count = port.BaseStream.Read(buffer, 0, buffer.Length); }
                    catch (TimeoutException) { continue; }
                    catch (Exception) { return; }
                    if (count == 0)
                        return;
                    foreach (char c in Encoding.ASCII.GetString(buffer, 0, count))
                    {
                        if (c != '\n')
                        {
                            line.Append(c);
                            continue;
                        }
                        string text = line.ToString().Trim();
                        line.Clear();
                        if (text.Length > 0)
                            received(text.Split(' '));
                    }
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
