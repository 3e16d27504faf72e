/*
 * Logger whose LogInternal does nothing, so any message reaching it is discarded.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class DebugLogger : LoggerBase
    {
        public DebugLogger(LogLevel minimumLogLevel)
            : base(minimumLogLevel)
        {
        }

        protected override void LogInternal(string message)
        {
        }
    }
}
