// Starts a stand-in server on 127.0.0.1 until Enter is pressed or the process is ended:
//   StubServers.exe middleware <port> <machines.json> <store folder>
using System;
using System.ServiceModel;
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

        public static int Main(string[] args)
        {
            if (args.Length == 4 && args[0] == "middleware")
            {
                using (var host = StartMiddleware(int.Parse(args[1]), args[2], args[3]))
                {
                    Console.WriteLine("middleware stand-in listening on " + host.Description.Endpoints[0].Address);
                    if (Console.In.ReadLine() == null)
                        Thread.Sleep(Timeout.Infinite);
                }
                return 0;
            }
            Console.Error.WriteLine("usage: StubServers.exe middleware <port> <machines.json> <store folder>");
            return 2;
        }
    }
}
