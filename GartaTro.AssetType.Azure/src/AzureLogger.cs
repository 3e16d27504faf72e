/*
 * Adapts the collector library's ILogger to the framework's ITrace by routing each LogLevel to the
 * matching trace method under an "AzureAdaptor" context.
 */
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json;
using LogLevel = GartaTro.Cloud.Azure.Collector.Utilities.Logging.LogLevel;
using System;

namespace GartaTro.AssetType.Azure
{
    class AzureLogger : ILogger, IDisposable
    {
        private ITrace _trace;

        public AzureLogger(ITrace trace)
        {
            // Wrapping the trace in a ContextLogger tags every message with the adaptor name;
            // Dispose releases this wrapper.
            _trace = new ContextLogger(trace, "AzureAdaptor");
        }

        public void Dispose()
        {
            _trace.Dispose();
        }

        public void Log(LogLevel logLevel, string message)
        {
            // Only the four listed levels are handled, and any other LogLevel value writes
            // nothing.
            switch (logLevel)
            {
                case LogLevel.Debug:
                    _trace.Debug(message);
                    break;
                case LogLevel.Info:
                    _trace.Info(message);
                    break;
                case LogLevel.Warn:
                    _trace.Warn(message);
                    break;
                case LogLevel.Error:
                    _trace.Error(message);
                    break;
            }
        }

        public void Log(LogLevel logLevel, object data)
        {
            // Objects are serialized with Json.NET and then passed to the string overload, so they
            // are routed by level in the same way.
            Log(logLevel, JsonConvert.SerializeObject(data));
        }

        public void Log(LogLevel logLevel, Exception exception)
        {
            switch (logLevel)
            {
                case LogLevel.Debug:
                    // An empty message is passed, so the exception alone makes up the log entry.
                    _trace.Debug("", exception);
                    break;
                case LogLevel.Info:
                    _trace.Info("", exception);
                    break;
                case LogLevel.Warn:
                    _trace.Warn("", exception);
                    break;
                case LogLevel.Error:
                    _trace.Error("", exception);
                    break;
            }
        }
    }
}
