/*
 * Times a unit of work and logs it. Construction logs BEGIN and starts a stopwatch, Completed
 * records how many items were handled, and Dispose logs END with the elapsed time and that count,
 * or "canceled".
 */
using System;
using System.Diagnostics;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Logging
{
    public class LoggerScope : IDisposable
    {
        private readonly ILogger _logger;
        private readonly LogLevel _logLevel;
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private readonly string _message;

        /// <summary>
        /// Stays null until Completed runs, so a scope disposed without it, for example after an
        /// exception, reports canceled.
        /// </summary>
        private int? _completed;

        public LoggerScope(ILogger logger, LogLevel logLevel, string message)
        {
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(message, nameof(message));

            _logger = logger;
            _logLevel = logLevel;
            _message = message;

            _logger.Log(logLevel, $"BEGIN: {message}");
            _stopwatch.Start();
        }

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

            // Completed(0) still reports "0 items", not canceled.
            string status = _completed.HasValue ? $"{_completed} items" : "canceled";

            // The g format prints a short time span; for example, 1.5 seconds shows as 0:00:01.5.
            _logger.Log(
                _logLevel,
                $"END: ({_stopwatch.Elapsed:g}): {_message} ({status})");
        }
    }
}
