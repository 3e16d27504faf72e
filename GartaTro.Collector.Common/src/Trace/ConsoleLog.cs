/*
 * Writes each queued entry as one line on the console.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Common.Trace
{
    /// <summary>
    /// Trace object that logs to the console.
    /// </summary>
    public class ConsoleLog : AsyncTraceBase
    {
        public ConsoleLog(JObject config) : base(config) { }

        protected override async Task WriteOutput(LogEntry entry)
        {
            // The console write runs on a pool task, which the base worker waits for.
            await Task.Run(() => Console.WriteLine(entry.Line));
        }
    }
}
