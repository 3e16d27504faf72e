/*
 * Logger whose output is discarded, although the base class still filters and formats each
 * message.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Utilities.Logging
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
