/*
 * Implements the connector with fixed sample data. FetchItem returns quoted text built from the
 * name, and FetchCollection reports full progress at once and returns an object with that name and
 * three values.
 */
using GartaTro.AssetType.GenAI.Config;
using GartaTro.AssetType.GenAI.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.GenAI.Helpers
{
    internal class GenAIConnector : IGenAIConnector
    {
        private readonly GenAIConfig _config;
        /// <summary>
        /// Wraps the given trace in a ContextLogger, with this class name as its context.
        /// </summary>
        private ITrace Trace { get; }
        public GenAIConnector(ITrace traceLog, GenAIConfig config)
        {
            Enforce.NotNull(config, "config"); //GenAIConfig already validated at this point in runtime by AssetAdaptorBase.ValidateConfigCallback
            Trace = new ContextLogger(traceLog, nameof(GenAIConnector));
            _config = config;
            Trace.Debug("GenAIConnector started");
        }

        public Task<string> FetchItem(string name, CancellationToken ct)
        {
            // The task is already completed. The name sits inside literal double quotes, so
            // "version" yields text that is itself a JSON string.
            return Task.FromResult($"\"Collected {name} example\"");
        }

        public Task<JToken> FetchCollection(string name, IProgress<IProgressDetails> progressReport, CancellationToken ct)
        {
            Trace.Debug("Fetching Collection");
            // progressReport is used without a null check, so callers must pass a reporter. The
            // explicit cast turns 100.0 into a ProgressDetails.
            progressReport.Report((ProgressDetails)100.0);
            return Task.FromResult((JToken)JObject.FromObject(new
            {
                Name = name,
                Values = new[] { "a", "b", "c" },
            }));
        }
    }
}
