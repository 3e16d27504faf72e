/*
 * Log is overridden to pass every message straight to each wrapped logger without calling the base
 * Log, so its Error level and empty LogInternal are not used on that path. Dispose with disposing
 * true disposes every wrapped logger, so the aggregate owns them.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class AggregateLogger : LoggerBase
    {
        private readonly ILogger[] _loggers;

        public AggregateLogger(params ILogger[] loggers) : base(LogLevel.Error)
        {
            _loggers = loggers;
        }

        protected override void LogInternal(string message)
        {
        }

        public override void Log(LogLevel logLevel, string message)
        {
            foreach (ILogger l in _loggers)
                l.Log(logLevel, message);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
                return;

            foreach (ILogger l in _loggers)
                l.Dispose();
        }
    }
}
