/*
 * The telemetry collector that writes every event, exception and context change to the trace log,
 * while enabled. The desktop program's AppRunner uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Telemetry.Contracts;

namespace GartaTro.Collector.Telemetry
{
    public class TraceTelemetryCollector : ITelemetryCollector
    {
        private readonly ITrace _trace;
        private bool _enabled = true;
        private string _context;

        public TraceTelemetryCollector(TelemetryContext context, ITrace trace)
        {
            Context = context;
            _trace = new ContextLogger(trace, "Telemetry");
        }

        public TelemetryContext Context { get; }

        public string ContextStage { get; private set; }

        private static string Format(IDictionary<string, string> parameters) =>
            parameters == null || parameters.Count == 0 ? "" : " {" + string.Join(", ", parameters.Select(p => $"{p.Key}={p.Value}")) + "}";

        private void Write(string text)
        {
            if (_enabled)
                _trace.Info($"[{Context}] [{_context}/{ContextStage}] {text}");
        }

        public void AddEvent(string eventName, string message = null, IDictionary<string, string> parameters = null) =>
            Write($"Event {eventName}: {message}{Format(parameters)}");

        public void AddException(Exception exception) => Write($"Exception {exception?.GetType().Name}: {exception?.Message}");

        public void EnterContext(string context, IDictionary<string, string> parameters = null)
        {
            _context = context;
            ContextStage = null;
            Write($"Context {context}{Format(parameters)}");
        }

        public void EnterContextStage(string stage)
        {
            ContextStage = stage;
            Write($"Stage {stage}");
        }

        public void Enable() => _enabled = true;

        public void Disable() => _enabled = false;

        public void Close(string reason) => Write($"Close: {reason}");
    }
}
