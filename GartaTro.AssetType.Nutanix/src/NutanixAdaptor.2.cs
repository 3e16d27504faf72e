/*
 * Collects configuration data from a Nutanix Prism Element endpoint and writes it as JSON manifest
 * entries. The constructor checks the supplied settings and builds one credentials object, from
 * which the credential manager, client factory and validator are made. GatherAsync runs two
 * progress steps, Initialize and then CollectResources. InitializationCallback validates the
 * credentials and returns the host and user as JSON. CollectResources writes a host.json entry and
 * runs a fixed list of resource collectors through one main collector on a thread-pool task. It
 * then writes each non-null endpoint of each returned resource to its own file, and any failure is
 * logged and rethrown.
 */
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using NutanixSdk = GartaTro.Collector.Nutanix;
using Next = GartaTro.Collector.Next;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Interfaces;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using LogLevel = GartaTro.Collector.Nutanix.Utilities.Logging.LogLevel;
using GartaTro.Collector.Next.Infrastructure.Tasks;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GartaTro.Collector.Common.Helper;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Nutanix.Collectors;
using GartaTro.Collector.Nutanix.Collectors.Clusters;
using GartaTro.Collector.Nutanix.Collectors.DataAtRests;
using GartaTro.Collector.Nutanix.Collectors.Disks;
using GartaTro.Collector.Nutanix.Collectors.HAs;
using GartaTro.Collector.Nutanix.Collectors.Hosts;
using GartaTro.Collector.Nutanix.Collectors.Networks;
using GartaTro.Collector.Nutanix.Collectors.ProtectionDomains;
using GartaTro.Collector.Nutanix.Collectors.RemoteSites;
using GartaTro.Collector.Nutanix.Collectors.Snapshots;
using GartaTro.Collector.Nutanix.Collectors.StorageContainers;
using GartaTro.Collector.Nutanix.Collectors.V1VirtualDisks;
using GartaTro.Collector.Nutanix.Collectors.VirtualDisks;
using GartaTro.Collector.Nutanix.Collectors.VirtualMachines;
using GartaTro.Collector.Nutanix.Collectors.VolumeGroups;
using GartaTro.Collector.Nutanix.Collectors.VStores;

namespace GartaTro.AssetType.Nutanix
{
    /// <summary>
    /// Registers the adaptor under the key NUTANIX. The gather context names NutanixConfig as the
    /// settings class and offers the single gather type config, with no options class.
    /// </summary>
    [AdaptorConfig(
       "NUTANIX",
       "Nutanix",
       "NUTANIX Asset collector",
       gatherContext: @"{'ConfigClass':'GartaTro.AssetType.Nutanix.NutanixConfig, GartaTro.AssetType.Nutanix, Version=1.0.0.0', 
                       'GatherTypes':[{'GatherType':'config', 'OptionsClass': null}]}"
   )]
    public class NutanixAdaptor : AssetAdaptorBase
    {
        #region Fields

        private readonly ILogger _logger;
        private readonly INutanixConfig _config;
        private readonly INutanixCredentialValidator _nutanixCredentialValidator;
        private readonly NutanixSdk.Models.Credentials _credentials;
        private readonly NutanixSdk.CredentialManager _credentialManager;
        private readonly ClientFactory _clientFactory;
        /// <summary>
        /// Derived from the settings once, in the constructor; its Config is handed unchanged to
        /// every collector and to the main collector.
        /// </summary>
        private readonly NutanixCollectionConfig _collectionConfig;
        private readonly NutanixInformation _assetInfo;
        /// <summary>
        /// Holds the thread-pool task that runs the main collector; it is set and awaited within
        /// the same CollectResources call.
        /// </summary>
        private Task<NutanixResources> _nutanixTask;
        /// <summary>
        /// Reads the named feature flag on each access and counts it as enabled when Session or its
        /// Feature is null. The value is passed to GetResourcesAsync.
        /// </summary>
        private bool IsStatCollectionFeatureToggleEnabled =>
            Session?.Feature?.IsEnabled("03_2023_43945_Nutanix_Stats_Collection") ?? true;


        #endregion

        #region Constructor

        public NutanixAdaptor(IAssetType assetType, INutanixConfig config)
            : base(assetType)
        {

            // Fails fast on bad settings: the IP and username must hold non-whitespace text, while
            // the password only has to be non-null, so an empty password passes.
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.PrismElementIp, nameof(config.PrismElementIp));
            Enforce.NotNullOrWhitespace(config.Username, nameof(config.Username));
            Enforce.NotNull(config.Password, nameof(config.Password));

            // Create a configuration
            _config = config;
            _collectionConfig = new NutanixCollectionConfig(_config);
            // One credentials object, with a fixed port, is shared by the credential manager and
            // the client factory, so validation and collection use the same endpoint and login.
            _credentials = new NutanixSdk.Models.Credentials { PrismElementIp = _config.PrismElementIp, Username = _config.Username, Password = _config.Password, Port = "9440" };
            _credentialManager = new NutanixSdk.CredentialManager(_credentials);
            // Both the logger and the validator wrap the base Trace, so SDK and validation
            // messages land in the adaptor's trace.
            _logger = new NutanixLogger(Trace);
            _clientFactory = new ClientFactory(_credentials, _logger);
            _nutanixCredentialValidator = new NutanixCredentialValidator(_credentialManager, Trace);

            TargetFolder = "Collection";

            // Holds only host and user. Its Host feeds host.json, and the whole object becomes the
            // JSON returned by InitializationCallback.
            _assetInfo = new NutanixInformation
            {
                Host = _config.PrismElementIp,
                User = _config.Username,
            };

            Trace.Debug("New instance of NutanixAdapter created.");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Both arguments are checked before any work. Progress is split into two steps by
        /// StepProgressHandler, the first for Initialize and the second for CollectResources, and
        /// an exception from either step ends the gather.
        /// </summary>
        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));
            Enforce.NotNull(progress, nameof(progress));

            Trace.Info("Collecting Configuration...");

            //Setup the base progress for the whole collection process
            var stepProgressHandler = new StepProgressHandler(progress, 2, Trace);

            //Initialize the adaptor and setup the step progress for that task
            await Initialize(stepProgressHandler.NextStepProgress("Initialize"), cancellationToken);

            //Setup the step progress for the resource collection task
            var collectResourcesProgress = stepProgressHandler.NextStepProgress("Collecting Resources");

            await CollectResources(consumer, collectResourcesProgress, cancellationToken);

            Trace.Info("Configuration Collected successfully.");
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// host.json is added before any resource is collected, and resource entries are added one
        /// by one while the results are parsed. A failure midway can therefore leave the consumer
        /// holding only some entries. Every exception is logged at warning and error level and
        /// rethrown unchanged.
        /// </summary>
        private async Task CollectResources(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {

            try
            {
                _logger.Log(LogLevel.Warning, "Nutanix collection started");

                // Cancellation is checked here only once; after this point the token is passed on
                // to the consumer and to the main collector.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException();
                }

                Config collectionConfig = _collectionConfig.CollectionConfig;
                // Each collector gets the same Config, logger and client factory, and the main
                // collector receives this list as built.
                List<ICollector> collectors = new List<ICollector>
                {
                    new StorageContainersCollector(collectionConfig, _logger, _clientFactory),
                    new ClusterCollector(collectionConfig, _logger, _clientFactory),
                    new DisksCollector(collectionConfig, _logger, _clientFactory),
                    new HostsCollector(collectionConfig, _logger, _clientFactory),
                    new NetworksCollector(collectionConfig, _logger, _clientFactory),
                    new VolumeGroupsCollector(collectionConfig, _logger, _clientFactory),
                    new HACollector(collectionConfig, _logger, _clientFactory),
                    new DataAtRestCollector(collectionConfig, _logger, _clientFactory),
                    new VStoresCollector(collectionConfig, _logger, _clientFactory),
                    new VmCollector(collectionConfig, _logger, _clientFactory),
                    new V1VmCollector(collectionConfig, _logger, _clientFactory),
                    new VirtualDisksCollector(collectionConfig, _logger, _clientFactory),
                    new V1VirtualDisksCollector(collectionConfig, _logger, _clientFactory),
                    new RemoteSitesCollector(collectionConfig, _logger, _clientFactory),
                    new SnapshotsCollector(collectionConfig, _logger, _clientFactory),
                    new ProtectionDomainsCollector(collectionConfig, _logger, _clientFactory),
                };

                // The host value is wrapped in double quotes so the entry holds a JSON string; for
                // host abc the entry holds the five characters "abc", quotes included. It is an
                // in-memory entry.
                IManifestEntry hostEntry = await MakeManifestEntry<Next.Manifest.MemoryBlob>(
                "host.json",
                Next.Manifest.EntryDataTypes.Json,
                $"\"{_assetInfo.Host}\"");

                await consumer.Add(hostEntry, cancellationToken);

                NutanixSdk.Collectors.MainCollector _nutanixCollector = new NutanixSdk.Collectors.MainCollector(collectionConfig, _logger, _clientFactory, collectors);

                _logger.Log(LogLevel.Warning, "Nutanix collection setup completed");

                // Bridges the SDK's progress type to the host's: only ProgressPercentage is
                // carried over, cast to ProgressDetails, and each report is forwarded as it
                // arrives.
                var nutanixProgress = new Progress<NutanixSdk.Utilities.Progress.IProgressDetails>(prg => progress.Report((ProgressDetails)prg.ProgressPercentage));

                Stopwatch timer = Stopwatch.StartNew();
                using (var loggerScope = new LoggerScope(_logger, LogLevel.Information, $"Collecting all Nutanix resources"))
                {
                    // GetResourcesAsync starts on the thread pool, so its synchronous part does
                    // not run on the caller's context. The toggle is read when the task starts.
                    _nutanixTask = Task.Run(() =>
                    {
                        return _nutanixCollector.GetResourcesAsync(nutanixProgress, IsStatCollectionFeatureToggleEnabled, cancellationToken);
                    });

                    var nutanixResources = await _nutanixTask;

                    _logger.Log(LogLevel.Warning, "Completed collecting all Nutanix resources");

                    // A null result writes no resource entries, but completion is still logged and
                    // zero items are reported.
                    if (!(nutanixResources is null))
                    {
                        _logger.Log(LogLevel.Warning, $"Parsing all Nutanix resources");
                        foreach (CollectorResponseBase resource in nutanixResources.Resources)
                        {
                            resource.CollectEndpoints();
                            // Endpoints whose value is null get no file.
                            foreach (KeyValuePair<string, object> endpoint in resource.EndpointsToSerialize.Where(e => (e.Value != null)))
                            {

                                // The file name joins the resource type key and the endpoint key;
                                // type key hosts with endpoint list gives hosts-list.json. The
                                // value is serialized with default Json.NET settings and stored as
                                // a temp-file entry, unlike the in-memory host.json.
                                string TargetFile = $"{resource.ResourceType.Key}-{endpoint.Key}.json";
                                string TargetData = JsonConvert.SerializeObject(endpoint.Value);

                                IManifestEntry resourceEntry = await MakeManifestEntry<Next.Manifest.TempFile>(
                                    TargetFile,
                                    Next.Manifest.EntryDataTypes.Json,
                                    TargetData);

                                await consumer.Add(resourceEntry, cancellationToken);
                            }
                        }
                    }

                    _logger.Log(LogLevel.Warning, "Nutanix Operation was completed");

                    timer.Stop();

                    // Elapsed seconds are truncated by the int cast, so 12.9 s logs as 12.
                    _logger.Log(LogLevel.Information, $"Collecting all Nutanix resources completed in {(int)timer.Elapsed.TotalSeconds} seconds");

                    // Reports the total item count to the scope, or 0 when no resources came back.
                    loggerScope.Completed(nutanixResources?.TotalItems ?? 0);
                }


            }
            catch (Exception ex)
            {
                // Cancellation and collection failures are logged alike, at warning and then error
                // level. The bare throw keeps the original stack trace.
                _logger.Log(LogLevel.Warning, "Nutanix Operation exception thrown");
                _logger.Log(LogLevel.Error, ex);
                throw;
            }
        }


        /// <summary>
        /// Progress is reported as 20 before credential validation and 100 after it. The validator
        /// either returns true or throws a NutanixConnectionException, so its result needs no
        /// check. The host-and-user JSON is returned only after a successful validation.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Initializing Nutanix Adaptor...");

            progress.Report((ProgressDetails)20d);

            Trace.Debug("Nutanix Adaptor is initialized.");
            await _nutanixCredentialValidator.ValidateCredentials(cancellationToken);

            progress.Report((ProgressDetails)100d);

            return JObject.FromObject(_assetInfo);

        }
        #endregion
    }

}
