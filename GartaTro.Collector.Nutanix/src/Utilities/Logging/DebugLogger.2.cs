/*
 * Writes messages to the debug output; Debug.WriteLine calls are removed unless this assembly is
 * built with the DEBUG symbol.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;

namespace GartaTro.Collector.Nutanix.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class DebugLogger : LoggerBase
    {
        public DebugLogger(LogLevel minimumLogLevel) : base(minimumLogLevel)
        {
        }

        protected override void LogInternal(string message)
        {
            Debug.WriteLine(message);

        }
    }
}
