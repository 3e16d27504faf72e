// Runs the CONNECT proxy stand-in (see ConnectProxy.cs) until Ctrl+C / SIGTERM:
//   dotnet run --project stubs/AzureProxy -- --to PORT [--port N]
// First stdout line = its address, for HTTPS_PROXY.
using System;
using System.Threading;

namespace AzureProxy
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int to = 0, port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--to") to = int.Parse(args[i + 1]);
                else if (args[i] == "--port") port = int.Parse(args[i + 1]);
            }
            if (to == 0)
            {
                Console.Error.WriteLine("usage: AzureProxy --to PORT [--port N]");
                return 2;
            }
            using var proxy = ConnectProxy.Start(to, port);
            Console.WriteLine(proxy.Address);
            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => stopped.Set();
            stopped.Wait();
            return 0;
        }
    }
}
