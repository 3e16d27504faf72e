/*
 * Logger writing to Debug.WriteLine; because that method is Conditional on DEBUG, its calls vanish
 * from builds compiled without that symbol.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class DebugLogger : LoggerBase
    {
        public DebugLogger(LogLevel minimumLogLevel) : base(minimumLogLevel) { }

        protected override void LogInternal(string message)
        {
            Debug.WriteLine(message);
        }
    }
}
