/*
 * Bridges the Cohesity ILogger interface onto the common trace, which is wrapped in a
 * ContextLogger named "CohesityLogger". Each of the four log levels maps to the matching trace
 * method. Objects are serialized to JSON before logging, and exceptions are logged with an empty
 * message. Disposing the logger disposes the ContextLogger.
 */
using GartaTro.Collector.Cohesity.Utilities.Logging;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json;
using System;
using ITrace = GartaTro.Collector.Common.Interfaces.ITrace;

namespace GartaTro.AssetType.Cohesity.Collector
{
    public class CohesityLogger : ILogger, IDisposable
    {
        private readonly ITrace _trace;

        public CohesityLogger(ITrace trace)
        {
            _trace = new ContextLogger(trace, "CohesityLogger");
        }

        public void Dispose()
        {
            _trace.Dispose();
        }

        public void Log(LogLevel logLevel, string message)
        {
            switch (logLevel)
            {
                case LogLevel.Debug:
                    _trace.Debug(message);
                    break;
                case LogLevel.Info:
                    _trace.Info(message);
                    break;
                case LogLevel.Warning:
                    _trace.Warn(message);
                    break;
                case LogLevel.Error:
                    _trace.Error(message);
                    break;
                // Levels outside the four handled ones are dropped without any output.
                default:
                    break;
            }
        }

        public void Log(LogLevel logLevel, object data)
        {
            // The data is serialized with Newtonsoft defaults, for example an object with A = 1
            // logs as {"A":1}, then routed through the string overload.
            Log(logLevel, JsonConvert.SerializeObject(data));
        }

        public void Log(LogLevel logLevel, Exception exception)
        {
            switch (logLevel)
            {
                case LogLevel.Debug:
                    // An empty message is passed, so the logged text comes only from the
                    // exception.
                    _trace.Debug(string.Empty, exception);
                    break;
                case LogLevel.Info:
                    _trace.Info(string.Empty, exception);
                    break;
                case LogLevel.Warning:
                    _trace.Warn(string.Empty, exception);
                    break;
                case LogLevel.Error:
                    _trace.Error(string.Empty, exception);
                    break;
                default:
                    break;
            }
        }
    }
}
