using System;
using System.Diagnostics;

namespace GartaTro.Cloud.Azure.Collector.Utilities.Logging
{
    /// <summary>
    /// Logs BEGIN when created and END with the elapsed time (and the item count, when Completed
    /// was called) when disposed.
    /// </summary>
    public class LoggerScope : IDisposable
    {
        private readonly ILogger _logger;
        private readonly LogLevel _logLevel;
        private readonly string _message;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private int? _completed;

        public LoggerScope(ILogger logger, LogLevel logLevel, string message)
        {
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(message, nameof(message));

            _logger = logger;
            _logLevel = logLevel;
            _message = message;

            _logger.Log(logLevel, $"BEGIN: {message}");
        }

        public void Completed(int count)
        {
            _completed = count;
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            string status = _completed.HasValue ? $"{_completed} items" : "not completed";
            _logger.Log(_logLevel, $"END: ({_stopwatch.Elapsed:g}): {_message} ({status})");
        }
    }
}
