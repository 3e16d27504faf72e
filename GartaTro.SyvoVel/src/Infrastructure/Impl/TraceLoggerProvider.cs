using System;
using GartaTro.Collector.Common.Interfaces;
using Microsoft.Extensions.Logging;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace GartaTro.SyvoVel.Infrastructure.Impl
{
    /// <summary>
    /// Writes the entries of the libraries that log through Microsoft.Extensions.Logging (the
    /// vSphere client) to the application's trace, each prefixed with its category.
    /// </summary>
    public sealed class TraceLoggerProvider : ILoggerProvider
    {
        private readonly ITrace _trace;

        public TraceLoggerProvider(ITrace trace)
        {
            _trace = trace;
        }

        public ILogger CreateLogger(string categoryName) => new TraceLogger(_trace, categoryName);

        /// <summary>
        /// The trace belongs to the application and stays open.
        /// </summary>
        public void Dispose()
        {
        }

        private sealed class TraceLogger : ILogger
        {
            private readonly ITrace _trace;
            private readonly string _categoryName;

            public TraceLogger(ITrace trace, string categoryName)
            {
                _trace = trace;
                _categoryName = categoryName;
            }

            public IDisposable BeginScope<TState>(TState state) => null;

            public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                if (!IsEnabled(logLevel))
                {
                    return;
                }

                var message = _categoryName + ": " + formatter(state, exception);
                switch (logLevel)
                {
                    case LogLevel.Trace:
                    case LogLevel.Debug:
                        if (exception == null) _trace.Debug(message); else _trace.Debug(message, exception);
                        break;
                    case LogLevel.Information:
                        if (exception == null) _trace.Info(message); else _trace.Info(message, exception);
                        break;
                    case LogLevel.Warning:
                        if (exception == null) _trace.Warn(message); else _trace.Warn(message, exception);
                        break;
                    default:
                        if (exception == null) _trace.Error(message); else _trace.Error(message, exception);
                        break;
                }
            }
        }
    }
}
