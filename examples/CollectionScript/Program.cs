// Example: runs a collection script (JSON) through the collection framework. The session finds the
// asset types and consumers by their assemblies (GartaTro.AssetType.*.dll, GartaTro.Consumer.*.dll
// beside this program), gathers every target into the consumers and commits them.
// Usage: dotnet run --project examples/CollectionScript -- <script.json> [NAME=value ...]
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Orchestrator;
using GartaTro.Collector.Telemetry;

namespace CollectionScript
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: CollectionScript <script.json> [NAME=value ...]");
                return 2;
            }

            var log = new ConsoleLog(null);
            try
            {
                var collection = CollectorOrchestrator.MakeCollectionConfigFromFile(args[0], log, new PlatformInfo("CollectionScript example"), new VoidTelemetryCollector());
                var progress = new Progress<IProgressDetails>(p => Console.WriteLine($"{p.ProgressPercentage,6:0.0}% {p.Message}"));
                await collection.RunAsync(progress, CancellationToken.None);
                return 0;
            }
            catch (Exception ex)
            {
                log.Error("Collection failed.", ex);
                // The log writes on its own thread, which may not print before the process ends.
                Console.Error.WriteLine($"Collection failed: {ex.Message}");
                return 1;
            }
            finally
            {
                log.Dispose();
            }
        }
    }
}
