/*
 * Writes each queued entry as one line to System.Diagnostics.Trace.
 */
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using System.Threading.Tasks;

namespace GartaTro.Collector.Common.Trace
{
    /// <summary>
    /// Trace object that logs to System.Diagnostics.Trace.
    /// </summary>
    public class DebugLog : AsyncTraceBase
    {
        public DebugLog(JObject config) : base(config) { }

        protected override async Task WriteOutput(LogEntry entry)
        {
            // The trace write runs on a pool task, which the base worker waits for.
            await Task.Run(() => System.Diagnostics.Trace.WriteLine(entry.Line));
        }
    }
}
