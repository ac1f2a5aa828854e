// Starts a stand-in server on 127.0.0.1 until Enter is pressed or the process is ended:
//   StubServers.exe middleware <port> <machines.json> <store folder>
//   StubServers.exe payment <port> <cards.json> <upload folder>
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;

namespace Stubs.Servers
{
    public static class Program
    {
        public static ServiceHost StartMiddleware(int port, string machinesFile, string storeFolder)
        {
            var host = new ServiceHost(new KioskMiddlewareServer(machinesFile, storeFolder));
            host.AddServiceEndpoint(typeof(IKioskServer), new BasicHttpBinding(), "http://127.0.0.1:" + port + "/KioskService");
            host.Open();
            return host;
        }

        public static ServiceHost StartPayment(int port, PaymentServer server)
        {
            var host = new ServiceHost(server);
            var binding = new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressing10, Encoding.UTF8), new HttpTransportBindingElement());
            host.AddServiceEndpoint(typeof(IPaymentServer), binding, "http://127.0.0.1:" + port + "/ec2");
            host.Open();
            return host;
        }

        public static int Main(string[] args)
        {
            if (args.Length != 4 || (args[0] != "middleware" && args[0] != "payment"))
            {
                Console.Error.WriteLine("usage: StubServers.exe middleware|payment <port> <machines.json|cards.json> <folder>");
                return 2;
            }
            int port = int.Parse(args[1]);
            using (var host = args[0] == "middleware" ? StartMiddleware(port, args[2], args[3]) : StartPayment(port, new PaymentServer(args[2], args[3])))
            {
                Console.WriteLine(args[0] + " stand-in listening on " + host.Description.Endpoints[0].Address);
                if (Console.In.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
