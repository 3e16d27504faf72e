/*
 * Times one logged operation. The constructor logs "BEGIN:" and starts a stopwatch. Dispose logs
 * "END:" with the elapsed time and either the item count passed to Completed or "canceled".
 * Because of that, a using block that exits early without calling Completed reports the operation
 * as canceled.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Utilities.Logging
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

        /// <summary>
        /// Only the last count set is reported. Calling this with 0 still counts as completed.
        /// </summary>
        public void Completed(int count)
        {
            _completed = count;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            _stopwatch.Stop();
            // For example, Completed(42) gives "(42 items)", while no call gives "(canceled)".
            var status = _completed != null ? $"{_completed} items" : "canceled";
            _logger.Log(_logLevel, $"END: ({_stopwatch.Elapsed:g}): {_message} ({status})");
        }
    }
}
