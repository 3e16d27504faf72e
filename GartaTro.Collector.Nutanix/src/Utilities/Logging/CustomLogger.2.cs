/*
 * Passes each message that reaches LogInternal to the caller's delegate; the minimum level is
 * handed to LoggerBase, and a null delegate fails on the first write.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class CustomLogger : LoggerBase
    {
        private readonly Action<string> _loggerAction;

        public CustomLogger(LogLevel minimumLogLevel, Action<string> loggerAction) : base(minimumLogLevel)
        {
            _loggerAction = loggerAction;
        }

        protected override void LogInternal(string message)
        {
            _loggerAction.Invoke(message);
        }
    }
}
