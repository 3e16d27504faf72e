/*
 * Fans each log call out to several loggers and disposes them together. Log is overridden to call
 * every child directly, so neither the Error level given to the base nor the empty LogInternal
 * plays a part in forwarding.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class AggregateLogger : LoggerBase
    {
        private readonly ILogger[] _loggers;

        public AggregateLogger(params ILogger[] loggers)
            : base(LogLevel.Error)
        {
            _loggers = loggers;
        }

        protected override void LogInternal(string message)
        {
            // no-op
        }

        public override void Log(LogLevel logLevel, string message)
        {
            foreach (var logger in _loggers)
            {
                logger.Log(logLevel, message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The children are disposed only on explicit disposal, not on the finalizer path.
            if (!disposing)
            {
                return;
            }

            foreach (var logger in _loggers)
            {
                logger.Dispose();
            }
        }
    }
}
