/*
 * Runs one asset collection against a Nutanix console. The constructor checks the connection
 * settings and, by provider type, picks a matching collection config and client factory.
 * GatherAsync then runs two progress steps in a fixed order: the base Initialize step, then
 * resource collection. Credentials are checked in InitializationCallback. Collection writes
 * host.json first, then hands the chosen collector list to MainCollector on a thread-pool task.
 * Every non-null endpoint of each returned resource becomes its own JSON manifest entry. The
 * config, client factory, logger and date provider are built once per adaptor and shared by every
 * collector.
 */
using GartaTro.AssetType.Nutanix.Resources;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Nutanix;
using GartaTro.Collector.Nutanix.Clients;
using GartaTro.Collector.Nutanix.Collectors;
using GartaTro.Collector.Nutanix.Collectors.Clusters;
using GartaTro.Collector.Nutanix.Collectors.DataAtRests;
using GartaTro.Collector.Nutanix.Collectors.Disks;
using GartaTro.Collector.Nutanix.Collectors.Hosts;
using GartaTro.Collector.Nutanix.Collectors.HAs;
using GartaTro.Collector.Nutanix.Collectors.Networks;
using GartaTro.Collector.Nutanix.Collectors.PhysicalDisks;
using GartaTro.Collector.Nutanix.Collectors.ProtectionDomains;
using GartaTro.Collector.Nutanix.Collectors.RecoveryPoints;
using GartaTro.Collector.Nutanix.Collectors.RemoteSites;
using GartaTro.Collector.Nutanix.Collectors.Snapshots;
using GartaTro.Collector.Nutanix.Collectors.StorageContainers;
using GartaTro.Collector.Nutanix.Collectors.V1VirtualDisks;
using GartaTro.Collector.Nutanix.Collectors.VDisks;
using GartaTro.Collector.Nutanix.Collectors.VirtualDisks;
using GartaTro.Collector.Nutanix.Collectors.VirtualMachines;
using GartaTro.Collector.Nutanix.Collectors.VolumeGroups;
using GartaTro.Collector.Nutanix.Collectors.VStores;
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.Exceptions;
using GartaTro.Collector.Nutanix.Interfaces;
using GartaTro.Collector.Nutanix.Models;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using GartaTro.Collector.Nutanix.Utilities.Logging;
using LogLevel = GartaTro.Collector.Nutanix.Utilities.Logging.LogLevel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Nutanix
{
    /// <summary>
    /// The metadata names NutanixConfig as the config class and declares a single gather type,
    /// config, which is the same text as NutanixGatherType.Config.
    /// </summary>
    [AdaptorConfig(
        key: "NUTANIX",
        name: "Nutanix",
        description: "NUTANIX Asset collector",
        flags: Collector.Next.Interfaces.AdaptorFlag.Standard,
        typeClassName: null,
        metadata: @"{'ConfigClass':'GartaTro.AssetType.Nutanix.NutanixConfig, GartaTro.AssetType.Nutanix, Version=1.0.0.0', 
                       'GatherTypes':[{'GatherType':'config', 'OptionsClass': null}]}"
    )]
    public class NutanixAdaptor : AssetAdaptorBase
    {
        private readonly ILogger _logger;
        private readonly INutanixConfig _config;
        private readonly INutanixCredentialValidator _nutanixCredentialValidator;
        private readonly Credentials _credentials;
        private readonly CredentialManager _credentialManager;
        private readonly IClientFactory _clientFactory;
        /// <summary>
        /// _collectionConfig and _clientFactory always come as a matched pair: both are the V4
        /// variants for PrismCentral and the legacy variants otherwise. GetCollectors splits on the
        /// same ProviderType, so collectors always get a factory of their own generation.
        /// </summary>
        private readonly INutanixCollectionConfig _collectionConfig;
        private readonly NutanixInformation _assetInfo;
        private readonly IDateTimeProvider _dateTimeProvider;

        /// <summary>
        /// Holds the collection task started in CollectResources; it is assigned just before it is
        /// awaited.
        /// </summary>
        private Task<NutanixResources> _nutanixTask;
        /// <summary>
        /// Read once per collection run. When there is no session or no feature service, the
        /// null-coalescing falls back to true, so stats are collected by default.
        /// </summary>
        private bool IsStatCollectionFeatureToggleEnabled => Session?.Feature?.IsEnabled("03_2023_43945_Nutanix_Stats_Collection") ?? true;

        public NutanixAdaptor(IAssetType assetType, INutanixConfig config)
            : base(assetType)
        {
            Enforce.NotNull(config, nameof(config));
            // PrismIp and Username must contain visible text, while Password only has to be
            // non-null, so an empty password passes here. Port and ProviderType are not checked at
            // all.
            Enforce.NotNullOrWhitespace(config.PrismIp, nameof(config.PrismIp));
            Enforce.NotNullOrWhitespace(config.Username, nameof(config.Username));
            Enforce.NotNull(config.Password, nameof(config.Password));

            _config = config;

            _credentials = new Credentials
            {
                PrismIp = _config.PrismIp,
                Username = _config.Username,
                Password = _config.Password,
                Port = _config.Port
            };

            // The CredentialManager shares the same Credentials object and is what the validator
            // later uses to test the connection.
            _credentialManager = new CredentialManager(_credentials, _config.ProviderType);
            // This one logger is passed to the client factory and to every collector, so all of
            // their output goes through the same trace context.
            _logger = new NutanixLogger(Trace);

            if (_config.ProviderType == ProviderType.PrismCentral)
            {
                _collectionConfig = new NutanixCollectionConfigV4(_config);
                _clientFactory = new ClientFactoryV4(_credentials, _logger);
            }
            else
            {
                _collectionConfig = new NutanixCollectionConfig(_config);
                _clientFactory = new ClientFactory(_credentials, _logger);
            }

            _nutanixCredentialValidator = new NutanixCredentialValidator(_credentialManager, Trace);

            TargetFolder = "Collection";

            // _assetInfo is both the object returned by InitializationCallback and the source of
            // the host.json content.
            _assetInfo = new NutanixInformation
            {
                Host = _config.PrismIp,
                User = _config.Username
            };
            _dateTimeProvider = new DateTimeProvider();

            Trace.Debug("New instance of NutanixAdapter created.");
        }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));
            Enforce.NotNull(progress, nameof(progress));

            Trace.Info("Collecting Configuration..." + _config.ProviderType.ToString());
            // Progress is split into two steps run in order. If Initialize throws, the await
            // propagates the exception and CollectResources never starts, so nothing is written
            // for an unvalidated connection.
            var stepProgress = new StepProgressHandler(progress, 2, Trace);

            await Initialize(stepProgress.NextStepProgress(nameof(Initialize)), cancellationToken);
            await CollectResources(consumer, stepProgress.NextStepProgress("Collecting Resources"), cancellationToken);

            Trace.Info("Configuration Collected successfully.");
        }

        private async Task CollectResources(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            try
            {
                _logger.Log(LogLevel.Warn, "Nutanix collection started");

                // Within this method, cancellation is tested only here, before any entry is
                // written. After this point, the token is only handed on to consumer.Add and
                // GetResourcesAsync.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new System.OperationCanceledException();
                }

                var config = _collectionConfig.CollectionConfig;
                var collectors = GetCollectors(_config.ProviderType, config);
                // The host is wrapped in quotes to form a JSON string, so a host abc gives the
                // content "abc" including the quotes. It is added as a MemoryBlob, before any
                // resource entry.
                await consumer.Add(await MakeManifestEntry<MemoryBlob>("host.json", EntryDataTypes.Json, $"\"{_assetInfo.Host}\""), cancellationToken);

                var nutanixCollector = new MainCollector(config, _logger, _clientFactory, collectors, _config.ProviderType);
                _logger.Log(LogLevel.Warn, "Nutanix collection setup completed");

                // Bridges the collector library's progress type to this adaptor's. Each report's
                // ProgressPercentage is cast to ProgressDetails and forwarded to the progress
                // handed to this step, so a report of 40 is passed on as 40.
                var nutanixProgress = new Progress<Collector.Nutanix.Utilities.Progress.IProgressDetails>((prg) =>
                {
                    progress.Report((ProgressDetails)prg.ProgressPercentage);
                });
                var timer = Stopwatch.StartNew();

                using (var loggerScope = new LoggerScope(_logger, LogLevel.Info, "Collecting all Nutanix resources"))
                {
                    // GetResourcesAsync runs on a thread-pool thread through Task.Run and is
                    // awaited at once. The stats feature flag is read at this moment, not when the
                    // adaptor is built.
                    _nutanixTask = Task.Run(() => nutanixCollector.GetResourcesAsync(nutanixProgress, IsStatCollectionFeatureToggleEnabled, cancellationToken));
                    var nutanixResources = await _nutanixTask;

                    _logger.Log(LogLevel.Warn, "Completed collecting all Nutanix resources");

                    if (nutanixResources != null)
                    {
                        _logger.Log(LogLevel.Warn, "Parsing all Nutanix resources");
                        foreach (var resource in nutanixResources.Resources)
                        {
                            // Each resource fills its endpoints before they are enumerated.
                            // Endpoints whose value is null are skipped, so they produce no entry
                            // instead of a file containing null.
                            resource.CollectEndpoints();
                            foreach (var kvp in resource.EndpointsToSerialize.Where(e => e.Value != null))
                            {
                                // The entry name joins the resource type key and the endpoint key;
                                // for example, type key vms with endpoint list gives
                                // vms-list.json.
                                var filename = resource.ResourceType.Key + "-" + kvp.Key + ".json";
                                var content = JsonConvert.SerializeObject(kvp.Value);
                                // Each payload is serialized with JsonConvert defaults and added
                                // as a TempFile entry, unlike the MemoryBlob used for host.json.
                                var entryToAdd = await MakeManifestEntry<TempFile>(filename, EntryDataTypes.Json, content);
                                await consumer.Add(entryToAdd, cancellationToken);
                            }
                        }
                    }
                    _logger.Log(LogLevel.Warn, "Nutanix Operation was completed");

                    timer.Stop();

                    // The int cast truncates the elapsed seconds, so 125.9 seconds is logged as
                    // 125.
                    _logger.Log(LogLevel.Info, $"Collecting all Nutanix resources completed in {(int)timer.Elapsed.TotalSeconds} seconds");
                    if (nutanixResources != null)
                    {
                        loggerScope.Completed(nutanixResources.TotalItems);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the cancellation thrown above, is logged twice: first
                // at Warn, then with its exception at Error. It is then rethrown with throw;,
                // which keeps the original stack trace for GatherAsync's caller.
                _logger.Log(LogLevel.Warn, "Nutanix Operation exception thrown");
                // Because ex is an Exception, this call binds to the Exception overload of Log,
                // which writes an empty message with the exception attached.
                _logger.Log(LogLevel.Error, ex);
                throw;
            }
        }

        /// <summary>
        /// Uses the same ProviderType test as the constructor. PrismCentral gets the V4 collectors,
        /// matching the V4 client factory, and every other provider type gets the legacy list.
        /// </summary>
        private List<ICollector> GetCollectors(ProviderType providerType, Config collectionConfig)
        {
            if (providerType == ProviderType.PrismCentral)
            {
                return GetNutanixCollectorV4(collectionConfig);
            }
            return GetNutanixCollectorLegacy(collectionConfig);
        }

        private List<ICollector> GetNutanixCollectorV4(Config collectionConfig)
        {
            // The VM collector is created first. The same instance goes both into the list and
            // into VirtualDisksCollectorV4, so the disk collector works with the very object that
            // gathers VMs rather than a second copy.
            var vmCollector = new VirtualMachinesCollectorV4(collectionConfig, _logger, _clientFactory, _dateTimeProvider);
            // RecoveryPointsCollectorV4 is the only V4 collector built without the date-time
            // provider.
            return new List<ICollector>()
            {
                new ClusterCollectorV4(collectionConfig, _logger, _clientFactory, _dateTimeProvider),
                new HostsCollectorV4(collectionConfig, _logger, _clientFactory, _dateTimeProvider),
                vmCollector,
                new VirtualDisksCollectorV4(collectionConfig, _logger, _clientFactory, _dateTimeProvider, vmCollector),
                new StorageContainersCollectorV4(collectionConfig, _logger, _clientFactory, _dateTimeProvider),
                new PhysicalDisksCollectorV4(collectionConfig, _logger, _clientFactory, _dateTimeProvider),
                new VolumeGroupsCollectorV4(collectionConfig, _logger, _clientFactory, _dateTimeProvider),
                new RecoveryPointsCollectorV4(collectionConfig, _logger, _clientFactory),
            };
        }

        private List<ICollector> GetNutanixCollectorLegacy(Config collectionConfig)
        {
            // Legacy collectors take only the shared config, logger and client factory. The list
            // is built anew on each call, so collector instances are never reused between runs.
            return new List<ICollector>()
                {
                    new StorageContainersCollector(collectionConfig,_logger,_clientFactory),
                    new ClusterCollector(collectionConfig,_logger,_clientFactory),
                    new DisksCollector(collectionConfig,_logger,_clientFactory),
                    new HostsCollector(collectionConfig,_logger,_clientFactory),
                    new NetworksCollector(collectionConfig,_logger,_clientFactory),
                    new VolumeGroupsCollector(collectionConfig,_logger,_clientFactory),
                    new HACollector(collectionConfig,_logger,_clientFactory),
                    new DataAtRestCollector(collectionConfig,_logger,_clientFactory),
                    new VStoresCollector(collectionConfig,_logger,_clientFactory),
                    new VmCollector(collectionConfig,_logger,_clientFactory),
                    new V1VmCollector(collectionConfig,_logger,_clientFactory),
                    new VirtualDisksCollector(collectionConfig,_logger,_clientFactory),
                    new V1VirtualDisksCollector(collectionConfig,_logger,_clientFactory),
                    new RemoteSitesCollector(collectionConfig,_logger,_clientFactory),
                    new SnapshotsCollector(collectionConfig,_logger,_clientFactory),
                    new ProtectionDomainsCollector(collectionConfig,_logger,_clientFactory),
                };
        }

        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Initializing Nutanix Adaptor...");
            // Progress reaches 20 before the credential check and 100 only after it succeeds. A
            // failed check throws out of this method, so 100 is never reported and no asset info
            // is returned.
            progress.Report((ProgressDetails)20D);
            Trace.Debug("Nutanix Adaptor is initialized.");

            // The bool result is not read. The validator below either returns true or throws, so
            // reaching the next line means the credential manager reported success.
            await _nutanixCredentialValidator.ValidateCredentials(cancellationToken);
            progress.Report((ProgressDetails)100D);

            // Serializes _assetInfo, which was given only the Prism address and the username.
            return JObject.FromObject(_assetInfo);
        }
    }
}
