// Stand-in for MEI's MPOST acceptor library, which no registry serves. It opens the port it is
// given and speaks a plain line protocol with the device on the other end. The device writes
// "ESCROW <value>", "STACKED <value>" and "RETURNED"; this library writes "STACK", "RETURN",
// "ENABLE", "DISABLE" and "AUTOSTACK <0|1>".
using System;
using System.Globalization;
using Stubs;

namespace MPOST
{
    public delegate void EscrowEventHandler(object sender, EventArgs e);
    public delegate void StackedWithDocInfoEventHandler(object sender, StackedEventArgs e);
    public delegate void ReturnedEventHandler(object sender, EventArgs e);

    public class StackedEventArgs : EventArgs
    {
    }

    public class Bill
    {
        public double Value { get; internal set; }
    }

    public class Acceptor
    {
        private SerialLines port;

        public event EscrowEventHandler OnEscrow;
        public event StackedWithDocInfoEventHandler OnStackedWithDocInfo;
        public event ReturnedEventHandler OnReturned;

        public Bill Bill { get; } = new Bill();

        public bool AutoStack { set { port.Send("AUTOSTACK " + (value ? 1 : 0)); } }

        public bool EnableAcceptance { set { port.Send(value ? "ENABLE" : "DISABLE"); } }

        public void Open(string portName)
        {
            port = new SerialLines(portName, received);
        }

        public void Close()
        {
            port.Close();
        }

        public void EscrowStack()
        {
            port.Send("STACK");
        }

        public void EscrowReturn()
        {
            port.Send("RETURN");
        }

        private void received(string[] message)
        {
            if (message[0] == "RETURNED")
            {
                OnReturned?.Invoke(this, EventArgs.Empty);
                return;
            }
            if (message.Length < 2)
                return;
            Bill.Value = double.Parse(message[1], CultureInfo.InvariantCulture);
            if (message[0] == "ESCROW")
                OnEscrow?.Invoke(this, EventArgs.Empty);
            else if (message[0] == "STACKED")
                OnStackedWithDocInfo?.Invoke(this, new StackedEventArgs());
        }
    }
}
