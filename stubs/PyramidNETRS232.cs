// Stand-in for Pyramid's PyramidNETRS232 acceptor library, which no registry serves. It opens the
// port named in its configuration and speaks a plain line protocol with the device on the other
// end. The device writes "ESCROW <index>", "CREDIT <index>", "STATE <n>" and "ERROR <text>"; this
// library writes "STACK", "REJECT" and "RESET <enable mask>".
using System;
using Stubs;

namespace PyramidNETRS232
{
    public class RS232Config
    {
        public RS232Config(string port)
        {
            Port = port;
        }

        public string Port { get; private set; }
        public int PollRate { get; set; }
        public byte EnableMask { get; set; }
        public bool IsEscrowMode { get; set; }
        public int EscrowTimeoutSeconds { get; set; }
    }

    public class CreditArgs : EventArgs
    {
        public int Index { get; internal set; }
    }

    public class EscrowArgs : EventArgs
    {
        public int Index { get; internal set; }
    }

    public class StateChangedArgs : EventArgs
    {
        public byte State { get; internal set; }
    }

    public class ErrorArgs : EventArgs
    {
        public string Error { get; internal set; }
    }

    public class PyramidAcceptor : IDisposable
    {
        private readonly RS232Config config;
        private SerialLines port;

        public event EventHandler<CreditArgs> OnCredit;
        public event EventHandler<EscrowArgs> OnEscrow;
        public event EventHandler<ErrorArgs> OnError;
        public event EventHandler<StateChangedArgs> OnStateChanged;

        public PyramidAcceptor(RS232Config config)
        {
            this.config = config;
        }

        public void Connect()
        {
            port = new SerialLines(config.Port, received);
        }

        public void RequestReset()
        {
            port.Send("RESET " + config.EnableMask);
        }

        public void Stack()
        {
            port.Send("STACK");
        }

        public void Reject()
        {
            port.Send("REJECT");
        }

        public void Dispose()
        {
            port?.Close();
        }

        private void received(string[] message)
        {
            if (message.Length < 2)
                return;
            if (message[0] == "ERROR")
                OnError?.Invoke(this, new ErrorArgs { Error = string.Join(" ", message, 1, message.Length - 1) });
            else if (message[0] == "ESCROW")
                OnEscrow?.Invoke(this, new EscrowArgs { Index = int.Parse(message[1]) });
            else if (message[0] == "CREDIT")
                OnCredit?.Invoke(this, new CreditArgs { Index = int.Parse(message[1]) });
            else if (message[0] == "STATE")
                OnStateChanged?.Invoke(this, new StateChangedArgs { State = byte.Parse(message[1]) });
        }
    }
}
