/*
 * Stand-in for the Application Insights telemetry collector. The real one sends the collector's
 * telemetry to an outside telemetry service (its connection string comes from the metafile's
 * TelemetryConnectionString); that service can't be had here, so this one writes the same events
 * through the trace log, like TraceTelemetryCollector. The connection key is kept, never sent.
 */
using System.Security;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Telemetry.Contracts;

namespace GartaTro.Collector.Telemetry
{
    public class AppInsightsTelemetryCollector : TraceTelemetryCollector
    {
        private readonly SecureString _connectionKey;

        public AppInsightsTelemetryCollector(TelemetryContext context, SecureString connectionKey, ITrace trace) : base(context, trace)
        {
            _connectionKey = connectionKey;
        }
    }
}
