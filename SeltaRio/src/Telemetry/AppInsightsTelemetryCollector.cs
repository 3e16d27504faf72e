/*
 * The Application Insights telemetry collector: sends the collector's events and exceptions through a
 * TelemetryClient whose connection string is the metafile's TelemetryConnectionString, with the
 * telemetry context (who sends) and the current context and stage as properties, and writes the same
 * through the trace log, like TraceTelemetryCollector. Close flushes what is still buffered.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Telemetry.Contracts;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace GartaTro.Collector.Telemetry
{
    public class AppInsightsTelemetryCollector : ITelemetryCollector
    {
        private readonly TraceTelemetryCollector _traceCollector;
        private readonly TelemetryConfiguration _configuration;
        private readonly TelemetryClient _client;
        private string _context;
        private IDictionary<string, string> _contextParameters;

        public AppInsightsTelemetryCollector(TelemetryContext context, SecureString connectionKey, ITrace trace)
        {
            _traceCollector = new TraceTelemetryCollector(context, trace);
            _configuration = new TelemetryConfiguration { ConnectionString = new NetworkCredential(string.Empty, connectionKey).Password };
            _client = new TelemetryClient(_configuration);
            _client.Context.GlobalProperties["Application"] = context.Application;
            _client.Context.GlobalProperties["ProductType"] = context.ProductType;
            _client.Context.GlobalProperties["Environment"] = context.Environment;
            _client.Context.GlobalProperties["UserName"] = context.UserName;
            _client.Context.GlobalProperties["CollectorId"] = context.CollectorId;
        }

        public string ContextStage => _traceCollector.ContextStage;

        private Dictionary<string, string> Properties(IDictionary<string, string> parameters)
        {
            var properties = new Dictionary<string, string>(_contextParameters ?? new Dictionary<string, string>());
            foreach (var parameter in parameters ?? new Dictionary<string, string>()) { properties[parameter.Key] = parameter.Value; }
            properties["Context"] = _context;
            properties["ContextStage"] = ContextStage;
            return properties;
        }

        public void AddEvent(string eventName, string message = null, IDictionary<string, string> parameters = null)
        {
            _traceCollector.AddEvent(eventName, message, parameters);
            var properties = Properties(parameters);
            properties["Message"] = message;
            _client.TrackEvent(eventName, properties);
        }

        public void AddException(Exception exception)
        {
            _traceCollector.AddException(exception);
            _client.TrackException(exception, Properties(null));
        }

        public void EnterContext(string context, IDictionary<string, string> parameters = null)
        {
            _traceCollector.EnterContext(context, parameters);
            _context = context;
            _contextParameters = parameters;
        }

        public void EnterContextStage(string stage) => _traceCollector.EnterContextStage(stage);

        // While disabled the client drops what it is given, as the trace does.
        public void Enable()
        {
            _traceCollector.Enable();
            _configuration.DisableTelemetry = false;
        }

        public void Disable()
        {
            _traceCollector.Disable();
            _configuration.DisableTelemetry = true;
        }

        public void Close(string reason)
        {
            _traceCollector.Close(reason);
            _client.Flush();
        }
    }
}
