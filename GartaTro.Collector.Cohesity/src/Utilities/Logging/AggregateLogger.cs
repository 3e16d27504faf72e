/*
 * Fans each log call out to a fixed set of loggers and disposes them together. Because Log is
 * overridden, the base class's level filter and timestamp are skipped, and each inner logger
 * applies its own.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Utilities.Logging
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
        }

        /// <summary>
        /// Forwards the raw message in array order. An empty params call produces an empty array,
        /// which makes this a no-op.
        /// </summary>
        public override void Log(LogLevel logLevel, string message)
        {
            foreach (var logger in _loggers)
            {
                logger.Log(logLevel, message);
            }
        }

        /// <summary>
        /// Inner loggers are disposed only on an explicit Dispose, not during finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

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
