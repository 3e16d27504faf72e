/*
 * Logger that passes each message reaching LogInternal to a caller-supplied delegate, with the
 * minimum level handed to the base.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Logging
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

        protected override void LogInternal(string message)
        {
            _loggerAction.Invoke(message);
        }
    }
}
