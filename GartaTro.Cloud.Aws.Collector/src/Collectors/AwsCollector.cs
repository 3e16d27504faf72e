/*
 * Runs one full collection: it asks EC2 which regions the account has enabled, keeps the
 * configured regions that appear in that list, and appends them to the shared Config. It then
 * starts every injected collector at once and waits for all of them. Each collector's progress
 * goes into one aggregator keyed by resource group, and the running total is forwarded to the
 * caller. The results are keyed by the resource group of each response. The regions must be
 * written to Config before the collectors start, because CollectorBase reads RegionsToQuery to
 * decide which regions to query.
 */
using GartaTro.Cloud.Aws.Collector.Clients;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Collectors
{
    public class AwsCollector : IAwsCollector, IDisposable
    {
        private readonly Config _config;
        private readonly ILogger _logger;
        private readonly IAwsClientFactory _clientFactory;
        /// <summary>
        /// Held by reference, not copied. Every entry is started by GetAwsResourcesAsync and
        /// disposed by Dispose.
        /// </summary>
        private readonly IList<ICollector> _collectors;


        public AwsCollector(Config config,
                            ILogger logger,
                            IAwsClientFactory clientFactory,
                            IList<ICollector> collectors)
        {
            Guard.ArgumentIsNotNull(config, nameof(config));
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(clientFactory, nameof(clientFactory));
            Guard.ArgumentIsNotNull(collectors, nameof(collectors));

            _config = config;
            _logger = logger;
            _clientFactory = clientFactory;
            _collectors = collectors;
        }

        public async Task<AwsResources> GetAwsResourcesAsync(IProgress<ProgressAwsState> awsCollectorProgress, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(awsCollectorProgress, nameof(awsCollectorProgress));

            var enabledRegions = await GetEnabledRegionsAsync(cancellationToken)
                                .ConfigureAwait(false);
            // Intersect keeps the order of SelectedRegions and drops duplicates and regions that
            // are not enabled. For example, selected [us-east-1, eu-west-1, us-east-1] with
            // enabled [eu-west-1, us-east-1] gives [us-east-1, eu-west-1].
            var regionsToQuery = _config.SelectedRegions.Intersect(enabledRegions);

            // Appends rather than replaces. Collectors read this list when they fan out per
            // region, so it is filled here, before any of them is invoked.
            _config.RegionsToQuery.AddRange(regionsToQuery);

            // Each collector reports under its own group, and the aggregator sums those reports
            // into one overall completion figure.
            var aggregator = new ProgressAggregator<ResourceGroup, ProgressCollectorState>(_collectors.Select(c => c.ResourceGroup));
            var progressState = new ProgressAwsState();

            var tasks = _collectors.Select(collector =>
            {
                // Handlers run on the thread pool and can overlap; the lock keeps total and count in
                // step, as in CollectorBase.
                return collector.InvokeAsync(new Progress<ProgressCollectorState>(collectorProgress =>
                {
                    lock (aggregator)
                    {
                        var progress = aggregator.ReportProgress(collectorProgress.Group, collectorProgress);

                        awsCollectorProgress.Report(progressState.IncrementCompleted(progress));
                    }
                }), cancellationToken);
            });

            // The Select above is lazy, so each collector's InvokeAsync is called when WhenAll
            // enumerates it, and they all run concurrently. If any collector faults, this await
            // throws and no resources are returned.
            var results = await Task.WhenAll(tasks).ConfigureAwait(false);

            // Reports full completion even when the summed collector progress fell short of it. A
            // separate state, because collector reports still queued keep counting on progressState.
            awsCollectorProgress.Report(new ProgressAwsState().SetFull());

            // Each response carries its own ResourceGroup, which becomes its key.
            return new AwsResources(results.Select(r => new KeyValuePair<ResourceGroup, CollectorResponseBase>(r.ResourceGroup, r)));
        }

        private async Task<string[]> GetEnabledRegionsAsync(CancellationToken cancellationToken = default)
        {
            // The enabled regions come from a single DescribeRegions call made through the SDK
            // default region taken from Config.
            var ec2Client = _clientFactory.CreateEc2(_config.GetSdkDefaultRegion());

            var response = await ec2Client.DescribeRegionsAsync(cancellationToken)
                                          .ConfigureAwait(false);

            _logger.Log(LogLevel.Debug, response);

            return response.Regions
                           .Select(r => r.RegionName)
                           .ToArray();
        }

        /// <summary>
        /// Looks up the profile named default in the SDK's chain of credential profile stores and
        /// returns its access and secret keys. Throws InvalidOperationException when that profile
        /// is not found.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static (string accessKey, string secretKey) GetCredentials()
        {
            var credentialStore = new Amazon.Runtime.CredentialManagement.CredentialProfileStoreChain();

            if (!credentialStore.TryGetAWSCredentials("default", out var awsCredentials))
            {
                throw new InvalidOperationException("Could not find AWS credential profile [default]");
            }

            var credentials = awsCredentials.GetCredentials();
            return (credentials.AccessKey, credentials.SecretKey);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the collectors; a call with disposing set to false
            // does nothing.
            if (!disposing) return;
            foreach (var collector in _collectors) collector.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
