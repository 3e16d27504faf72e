/*
 * Fans each log call out to a set of inner loggers and disposes them along with itself.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class AggregateLogger : LoggerBase
    {
        private readonly ILogger[] _loggers;

        /// <summary>
        /// The Error level given to the base does not gate forwarding, because Log is overridden
        /// without calling the base.
        /// </summary>
        public AggregateLogger(params ILogger[] loggers)
            : base(LogLevel.Error)
        {
            _loggers = loggers;
        }

        protected override void LogInternal(string message) {  }

        /// <summary>
        /// Every message and its level go to each inner logger in array order; LogInternal stays
        /// empty because this path replaces it.
        /// </summary>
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
            // Inner loggers are disposed only when disposing is true.
            if (disposing)
            {
                foreach (var logger in _loggers)
                {
                    logger.Dispose();
                }
            }
        }
    }
}
