/*
 * Logs BEGIN when created and END with the elapsed time and the completed item count when
 * disposed; CollectorBase, the collectors and the Rubrik adaptor use it. It follows the class of
 * the same name in the Cohesity and Nutanix collector libraries.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class LoggerScope : IDisposable
    {
        private readonly ILogger _logger;
        private readonly LogLevel _logLevel;
        private readonly string _message;
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private int? _completed;

        public LoggerScope(ILogger logger, LogLevel logLevel, string message)
        {
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(message, nameof(message));

            _logger = logger;
            _logLevel = logLevel;
            _message = message;
            _logger.Log(logLevel, "BEGIN: " + message);

            _stopwatch.Start();
        }

        public void Completed(int count)
        {
            _completed = count;
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            var status = _completed != null ? $"{_completed} items" : "canceled";
            _logger.Log(_logLevel, $"END: ({_stopwatch.Elapsed:g}): {_message} ({status})");
        }
    }
}
