// Stand-in for the suite's product-update web service, which is outside code: the start of the server.
using System;
using System.IO;
using System.Threading;

namespace UpdateServiceStandIn
{
    static class Program
    {
        // UpdateService.exe [port] [data folder]: serves the folder on http://127.0.0.1:<port>/ until Enter or end of input
        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            using (UpdateServiceHost host = new UpdateServiceHost(data, port))
            {
                host.Start();
                Console.WriteLine("Update service stand-in at {0} (data: {1})", host.ServiceUrl, Path.GetFullPath(data));
                if (Console.ReadLine() == null)
                {
                    // no console input (started in the background): serve until the process is ended
                    Thread.Sleep(Timeout.Infinite);
                }
            }
            return 0;
        }
    }
}
