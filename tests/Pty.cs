using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// A serial device for a test: a socat pty pair whose one end is linked as the port name in the
    /// working folder, and whose other end the test reads and writes.
    /// </summary>
    sealed class Pty : IDisposable
    {
        readonly Process socat;
        // Reading and writing go through their own streams: a FileStream is not safe for a read
        // on one thread and a write on another.
        readonly FileStream device, output;
        readonly BlockingCollection<byte> received = new BlockingCollection<byte>();
        readonly StringBuilder line = new StringBuilder();

        public Pty(string port)
        {
            File.Delete(port);
            File.Delete(port + ".dev");
            socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={0}.dev", port)) { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(port) && File.Exists(port + ".dev")); i++)
                Thread.Sleep(100);
            device = new FileStream(port + ".dev", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            output = new FileStream(port + ".dev", FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            new Thread(() =>
            {
                var buffer = new byte[256];
                try
                {
                    int count;
                    while ((count = device.Read(buffer, 0, buffer.Length)) > 0)
                        for (int i = 0; i < count; i++)
                            received.Add(buffer[i]);
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Send(string text)
        {
            Write(Encoding.ASCII.GetBytes(text));
        }

        public void Write(byte[] data)
        {
            output.Write(data, 0, data.Length);
            output.Flush();
        }

        /// <summary>The next byte the program sent, or -1 after ten seconds without one.</summary>
        public int NextByte()
        {
            byte b;
            return received.TryTake(out b, 10000) ? b : -1;
        }

        /// <summary>The next line the program sent, or null when none comes within the time.</summary>
        public string NextLine(int milliseconds = 10000)
        {
            byte b;
            while (received.TryTake(out b, milliseconds))
            {
                if (b != '\n')
                {
                    line.Append((char)b);
                    continue;
                }
                string text = line.ToString();
                line.Clear();
                return text;
            }
            return null;
        }

        /// <summary>Ends socat when the tests' application domain unloads.</summary>
        public Pty KeepUntilUnload()
        {
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Dispose();
            return this;
        }

        public void Dispose()
        {
            if (!socat.HasExited)
                socat.Kill();
            socat.WaitForExit(5000);
            device.Dispose();
            output.Dispose();
        }
    }
}

namespace Tests
{
    static class Waiting
    {
        /// <summary>The next item, or a failed test after ten seconds without one.</summary>
        public static T Next<T>(this BlockingCollection<T> items)
        {
            T item;
            if (!items.TryTake(out item, 10000))
                throw new TimeoutException("nothing arrived within ten seconds");
            return item;
        }

        /// <summary>Waits up to ten seconds for a condition that another thread makes true.</summary>
        public static bool Until(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }
    }
}
