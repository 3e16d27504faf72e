/*
 * Logger that passes each filtered, timestamped line to a caller-supplied delegate.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class CustomLogger : LoggerBase
    {
        private readonly Action<string> _loggerAction;

        public CustomLogger(LogLevel minimumLogLevel, Action<string> loggerAction)
            : base(minimumLogLevel)
        {
            _loggerAction = loggerAction;
        }

        /// <summary>
        /// Runs only after LoggerBase has applied the level filter and added the timestamp.
        /// </summary>
        protected override void LogInternal(string message)
        {
            _loggerAction.Invoke(message);
        }
    }
}
