/*
 * The telemetry collector used when none is given; it keeps the context stage and sends nothing.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.Collector.Telemetry
{
    public class VoidTelemetryCollector : ITelemetryCollector
    {
        public string ContextStage { get; private set; }

        public void AddEvent(string eventName, string message = null, IDictionary<string, string> parameters = null) { }
        public void AddException(Exception exception) { }
        public void EnterContext(string context, IDictionary<string, string> parameters = null) { }
        public void EnterContextStage(string stage) => ContextStage = stage;
        public void Enable() { }
        public void Disable() { }
        public void Close(string reason) { }
    }
}
