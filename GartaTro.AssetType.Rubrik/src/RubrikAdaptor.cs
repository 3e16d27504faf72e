/*
 * Collects configuration data from a Rubrik cluster and hands it to a manifest consumer as JSON
 * files. The constructor checks the settings and builds one logger, one connector and a validator
 * around them. It also writes collector filters into the shared config. GatherAsync then runs
 * three progress steps: a credential check by logging in, collection, where each collector result
 * is written out as soon as it finishes, and logout, which still runs if collection throws.
 */
using GartaTro.AssetType.Rubrik.Collector;
using GartaTro.AssetType.Rubrik.Config;
using GartaTro.AssetType.Rubrik.Exceptions;
using GartaTro.AssetType.Rubrik.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Rubrik;
using GartaTro.Collector.Rubrik.Collectors;
using GartaTro.Collector.Rubrik.Collectors.Clusters;
using GartaTro.Collector.Rubrik.Collectors.ConfigHistory;
using GartaTro.Collector.Rubrik.Collectors.Events;
using GartaTro.Collector.Rubrik.Collectors.FailoverClusters;
using GartaTro.Collector.Rubrik.Collectors.FileSets;
using GartaTro.Collector.Rubrik.Collectors.HDFS;
using GartaTro.Collector.Rubrik.Collectors.Hosts;
using GartaTro.Collector.Rubrik.Collectors.JobMonitorings;
using GartaTro.Collector.Rubrik.Collectors.MSSQL;
using GartaTro.Collector.Rubrik.Collectors.Reports;
using GartaTro.Collector.Rubrik.Collectors.SapHana;
using GartaTro.Collector.Rubrik.Collectors.SlaDomains;
using GartaTro.Collector.Rubrik.Collectors.UnmanagedObjects;
using GartaTro.Collector.Rubrik.Collectors.EvteTo;
using GartaTro.Collector.Rubrik.Collectors.VolumeGroups;
using GartaTro.Collector.Rubrik.Collectors.WindowsClusters;
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Utilities;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using LogLevel = GartaTro.Collector.Rubrik.Utilities.Logging.LogLevel;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Rubrik
{
    /// <summary>
    /// The configType text names the configuration class and declares a single gather type,
    /// 'config', with no options class.
    /// </summary>
    [AdaptorConfig("RUBRIK", "Rubrik", "Rubrik Asset collector", configType: "{'ConfigClass':'GartaTro.Collector.Rubrik.Configurations.Config, GartaTro.Collector.Rubrik, Version=1.0.0.0', \r\n                       'GatherTypes':[\r\n                        {'GatherType':'config', 'OptionsClass': null}\r\n                       ]\r\n                      }")]
    public class RubrikAdaptor : AssetAdaptorBase
    {
        private readonly IConfig _config;
        /// <summary>
        /// A single connector instance is shared by the validator, every collector and the final
        /// logout.
        /// </summary>
        private readonly IRubrikConnector _rubrikConnector;
        private readonly IRubrikValidator _validator;
        /// <summary>
        /// Wraps the adaptor's Trace and is passed to the connector and to the collectors, which
        /// log through it.
        /// </summary>
        private readonly RubrikLogger _logger;
        /// <summary>
        /// Holds only the host and the user, not the password. InitializationCallback returns this
        /// as JSON.
        /// </summary>
        private readonly RubrikInformation _assetInfo;

#pragma warning disable 1591
        public RubrikAdaptor(IAssetType assetType, IConfig config)
            : base(assetType)
        {
            // Verify
            Enforce.NotNull(config, nameof(config));
            // Username and ClusterIp must not be blank, but Password only has to be non-null, so
            // an empty password passes these checks.
            Enforce.NotNullOrWhitespace(config.Username, "Username");
            Enforce.NotNullOrWhitespace(config.ClusterIp, "ClusterIp");
            Enforce.NotNull(config.Password, "Password");
            _config = config;

            // Order matters here: the logger must exist before the connector, and the connector
            // before the validator that wraps it.
            _logger = new RubrikLogger(Trace);
            _rubrikConnector = new RubrikConnector(_logger, config);
            _validator = new RubrikValidator(_rubrikConnector, Trace);

            TargetFolder = "Collection";

            _assetInfo = new RubrikInformation
            {
                Host = _config.ClusterIp,
                User = _config.Username
            };

            // These assignments change the caller's config object itself, because _config refers
            // to the same instance.
            _config.IsStackTraceEnabled = true;

            // The filters are written before any collector is built, and the collectors receive
            // this same config in CollectResources.
            _config.CollectorFilters = CreateCollectorFilters();

            Trace.Debug("New instance of RubrikAdaptor created.");
        }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));
            Enforce.NotNull(progress, nameof(progress));
            Trace.Info("Collecting Configuration...");

            // Three steps, one for each NextStepProgress call below: Initialize, Collect Resources
            // and Logout.
            var progressHandler = new StepProgressHandler(progress, 3, Trace);

            // Initialize runs before the try block, so if it throws, the logout step is not
            // reached.
            await Initialize(progressHandler.NextStepProgress("Initialize"), cancellationToken);

            var collectResourceProgress = progressHandler.NextStepProgress("Collect Resources");
            try
            {
                await CollectResources(consumer, collectResourceProgress, cancellationToken);
            }
            finally
            {
                // Logout is given CancellationToken.None so that a cancelled gather still performs
                // it.
                var logoutProgress = progressHandler.NextStepProgress("Logout");
                // Logout runs whether or not collection succeeded, so the session is always closed.
                await _rubrikConnector.LogoutAsync(CancellationToken.None);
            }

            progressHandler.Complete("Initialization Complete");
            Trace.Info("Configuration Collected successfully.");
        }

        /// <summary>
        /// Reports 20 percent before the credential check and 100 percent after it. If
        /// ValidateCredentials throws, 100 is never reported and no asset info is returned.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Initializing Rubrik Adaptor...");

            // Fake Progress
            progress.Report((ProgressDetails)20);

            Trace.Debug("Rubrik Adaptor is initialized.");
            await _validator.ValidateCredentials(cancellationToken);

            progress.Report((ProgressDetails)100);

            return JObject.FromObject(_assetInfo);
        }

        private async Task CollectResources(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Cancellation is checked here, before the try, so this OperationCanceledException
            // propagates unchanged. Cancellations raised later, inside the try, are wrapped.
            if (cancellationToken.IsCancellationRequested)
            {
                throw new OperationCanceledException("Collection Cancelled");
            }

            try
            {
                // Each collector gets the same config, logger and connector. Collecting a new
                // resource type means adding its collector to this list.
                var collectors = new List<ICollector>
                {
                    new ClusterCollector(_config, _logger, _rubrikConnector),
                    new ConfigHistoryCollector(_config, _logger, _rubrikConnector),
                    new EventsCollector(_config, _logger, _rubrikConnector),
                    new FailoverClusterCollector(_config, _logger, _rubrikConnector),
                    new FileSetCollector(_config, _logger, _rubrikConnector),
                    new HdfsCollector(_config, _logger, _rubrikConnector),
                    new HostsCollector(_config, _logger, _rubrikConnector),
                    new JobMonitoringCollector(_config, _logger, _rubrikConnector),
                    new MssqlCollector(_config, _logger, _rubrikConnector),
                    new ReportsCollector(_config, _logger, _rubrikConnector),
                    new SapHanaCollector(_config, _logger, _rubrikConnector),
                    new SlaDomainsCollector(_config, _logger, _rubrikConnector),
                    new UnmanagedObjectsCollector(_config, _logger, _rubrikConnector),
                    new ComputeClusterCollector(_config, _logger, _rubrikConnector),
                    new VCenterCollector(_config, _logger, _rubrikConnector),
                    new VmCollector(_config, _logger, _rubrikConnector),
                    new EvtetoHostCollector(_config, _logger, _rubrikConnector),
                    new VolumeGroupsCollector(_config, _logger, _rubrikConnector),
                    new WindowsClusterCollector(_config, _logger, _rubrikConnector)
                };
                var rubrikCollector = new MainCollector(_config, _logger, _rubrikConnector, collectors);
                // Bridges the library's progress type to the adaptor's by forwarding only
                // ProgressPercentage; for example, 45 becomes (ProgressDetails)45.
                var rubrikProgress = new Progress<GartaTro.Collector.Rubrik.Utilities.Progress.IProgressDetails>(prg => progress.Report((ProgressDetails)prg.ProgressPercentage));

                using (var loggerScope = new LoggerScope(_logger, LogLevel.Info, "Collecting all Rubrik resources"))
                {
                    var resourcesCount = await ProcessCollection(rubrikCollector, rubrikProgress, consumer, cancellationToken);
                    loggerScope.Completed(resourcesCount);
                    // CompleteProgressBar runs only if ProcessCollection returned without
                    // throwing.
                    rubrikCollector.CompleteProgressBar(rubrikProgress);
                }
            }
            catch (Exception exception)
            {
                // Any failure inside the try, including a faulted collector task or a
                // cancellation, is logged and rethrown as RubrikCollectorException with the
                // original as its inner exception.
                Trace.Error(exception.Message, exception);
                throw new RubrikCollectorException("Collection failed.", exception);
            }
        }

        /// <summary>
        /// Writes out each collector's results as soon as its task finishes, without waiting for
        /// the other tasks. Returns the sum of GetTotalItems over all results.
        /// </summary>
        private async Task<int> ProcessCollection(IMainCollector collector, IProgress<GartaTro.Collector.Rubrik.Utilities.Progress.IProgressDetails> progress, IManifestConsumer consumer, CancellationToken cancellationToken)
        {
            // ToList materializes the tasks once, so the loop can remove finished ones from a
            // fixed set.
            var collectionTasks = collector.GetCollectionTasks(progress, cancellationToken).ToList();

            var totalResourceCount = 0;
            while (collectionTasks.Any())
            {
                // WhenAny returns the first completed task, and removing it keeps the loop from
                // picking it again. If tasks A, B and C finish in the order B, C, A, the loop runs
                // three times and handles them in that order.
                var firstFinishedTask = await Task.WhenAny(collectionTasks);
                collectionTasks.Remove(firstFinishedTask);
                // The task has already completed, so Result does not block. If the task faulted,
                // Result throws an AggregateException, which CollectResources wraps.
                var collectorResult = firstFinishedTask.Result;

                totalResourceCount += collectorResult.GetTotalItems();
                collectorResult.CollectEndpoints();

                foreach (var recordedData in collectorResult.EndpointsToSerialize)
                {
                    // Each endpoint key becomes a file name, so a key of clusters yields
                    // clusters.json. The value is converted to a JToken and added to the manifest
                    // as a temporary file.
                    var jsonFilename = recordedData.Key + ".json";
                    var manifestEntry = await MakeManifestEntry<GartaTro.Collector.Next.Manifest.TempFile>(
                        jsonFilename,
                        JToken.FromObject(recordedData.Value));
                    // Each add is awaited in turn, so this loop never calls consumer.Add
                    // concurrently.
                    await consumer.Add(manifestEntry, cancellationToken);
                }
            }

            return totalResourceCount;
        }

        /// <summary>
        /// Only three resource types get explicit parameters: job monitoring, unmanaged objects and
        /// events.
        /// </summary>
        private Dictionary<ResourceType, List<CollectorParameters>> CreateCollectorFilters()
        {
            var jobMonitoringParameters = GetJobMonitoringParameters();
            var unmanagedObjectsParameters = GetUnmanagedObjectsParameters();
            var eventsParameters = CreateEventsParameters();

            return new Dictionary<ResourceType, List<CollectorParameters>>
            {
                { RubrikResourceType.JobMonitoring, jobMonitoringParameters },
                { RubrikResourceType.UnmanagedObjects, unmanagedObjectsParameters },
                { RubrikResourceType.Events, eventsParameters }
            };
        }

        private static List<CollectorParameters> GetJobMonitoringParameters()
        {
            // The summary endpoint sends no query parameters. Instead it carries an enum filter
            // that pairs the field job_monitoring_state with five state values.
            var jobMonitoringParameter = new CollectorParameters
            {
                Endpoint = "/job_monitoring/summary_by_job_type",
                QueryParams = null,
                EnumFilter = ("job_monitoring_state", new List<string> { "Failure", "Scheduled", "Success", "Active", "Canceled" })
            };

            // The detail endpoint passes limit=500 as a query parameter.
            var jobMonitoringDetailParameter = new CollectorParameters
            {
                Endpoint = "/job_monitoring",
                QueryParams = new Dictionary<string, string>
                {
                    { "limit", "500" }
                }
            };
            return new List<CollectorParameters> { jobMonitoringParameter, jobMonitoringDetailParameter };
        }

        /// <summary>
        /// Both unmanaged object endpoints use the same limit of 500.
        /// </summary>
        private static List<CollectorParameters> GetUnmanagedObjectsParameters()
        {
            var unmanagedObjectsParameter = new CollectorParameters
            {
                Endpoint = "/unmanaged_object",
                QueryParams = new Dictionary<string, string>
                {
                    { "limit", "500" }
                }
            };
            var readerObjectParameter = new CollectorParameters
            {
                Endpoint = "/unmanaged_object/reader_object",
                QueryParams = new Dictionary<string, string>
                {
                    { "limit", "500" }
                }
            };
            return new List<CollectorParameters> { unmanagedObjectsParameter, readerObjectParameter };
        }

        /// <summary>
        /// A single endpoint for the latest events, also with a limit of 500.
        /// </summary>
        private static List<CollectorParameters> CreateEventsParameters()
        {
            var eventsParameter = new CollectorParameters
            {
                Endpoint = "/event/latest",
                QueryParams = new Dictionary<string, string>
                {
                    { "limit", "500" }
                }
            };
            return new List<CollectorParameters> { eventsParameter };
        }
#pragma warning restore 1591
    }
}
