/*
 * An async logger that sends each queued line to System.Diagnostics.Trace.WriteLine, so it reaches
 * the registered trace listeners. The write runs from a thread-pool task.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Collector.Common.Trace
{
    public class DebugLog : AsyncTraceBase
    {
        public DebugLog(JObject config) : base(config)
        {
        }
        protected override async Task WriteOutput(string line) =>
            await Task.Run(() =>
            {
                System.Diagnostics.Trace.WriteLine(line);
            });
    }
}
