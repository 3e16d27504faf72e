/*
 * The usage telemetry sink shared through the session; the session, adaptors, connectors and the
 * desktop program use it.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.Collector.Telemetry
{
    public interface ITelemetryCollector
    {
        /// <summary>
        /// The stage last entered with EnterContextStage.
        /// </summary>
        string ContextStage { get; }

        void AddEvent(string eventName, string message = null, IDictionary<string, string> parameters = null);
        void AddException(Exception exception);
        void EnterContext(string context, IDictionary<string, string> parameters = null);
        void EnterContextStage(string stage);
        void Enable();
        void Disable();
        void Close(string reason);
    }
}
