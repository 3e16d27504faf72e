// Stand-in for the REST/SOAP servers the collectors call (see StandIn.cs). Runs until Ctrl+C or SIGTERM:
//   dotnet run --project stubs/RestStandIn -- --fixtures DIR [--port N] [--https [--ca DIR] [--host NAME]...] [--user U --password P] [--record DIR]
// The first line printed is the address it listens on (with --port 0, the default, a free port).
using System;
using System.Threading.Tasks;

namespace RestStandIn
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            StandIn standIn;
            try
            {
                standIn = await StandIn.StartAsync(args);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
            await using (standIn)
            {
                Console.WriteLine(standIn.BaseAddress);
                await standIn.WaitForShutdownAsync();
            }
            return 0;
        }
    }
}
