using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using GartaTro.Cloud.Azure.Collector.Utilities.Progress;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    /// <summary>
    /// Runs every collector at once and returns their responses as one inventory; progress is the
    /// share of collectors that have finished. It owns the collectors and disposes them.
    /// </summary>
    public class AzureCollector : IDisposable
    {
        private readonly Config _config;
        private readonly ILogger _logger;
        private readonly IList<ICollector> _collectors;

        public AzureCollector(Config config,
                              ILogger logger,
                              IAzureClientFactory clientFactory,
                              params ICollector[] collectors)
        {
            Guard.ArgumentIsNotNull(config, nameof(config));
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(clientFactory, nameof(clientFactory));
            Guard.ArgumentIsNotNull(collectors, nameof(collectors));

            _config = config;
            _logger = logger;
            _collectors = collectors;
        }

        public async Task<AzureResources> GetAzureResourcesAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(progress, nameof(progress));

            var completed = 0;
            var tasks = _collectors.Select(async collector =>
            {
                var response = await collector.InvokeAsync(cancellationToken).ConfigureAwait(false);
                progress.Report(new ProgressDetails(Interlocked.Increment(ref completed) * 100.0 / _collectors.Count));
                return response;
            });

            var results = await Task.WhenAll(tasks).ConfigureAwait(false);

            var resources = new AzureResources(_config, results);
            _logger.Log(LogLevel.Info, $"Collected {resources.TotalItems} Azure resources");
            return resources;
        }

        public void Dispose()
        {
            foreach (var collector in _collectors)
            {
                collector.Dispose();
            }
        }
    }
}
