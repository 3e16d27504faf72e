/*
 * Collects an Azure subscription's resource inventory and hands it to the collector framework as
 * one JSON manifest entry. InitializationCallback makes sure a connector exists, validates
 * credentials through it, and returns the client id and subscription id as a JSON object.
 * GatherAsync then calls Collect. Collect builds credentials and a region list from the same
 * config, wires fourteen per-resource collectors to one shared logger and client factory, and runs
 * them through an AzureCollector. The resulting AzureResources graph is serialized and added to
 * the consumer as "inventory.json", which is the entry ExcelGenerator later finds by name.
 */
using GartaTro.AssetType.Azure.Config;
using GartaTro.AssetType.Azure.Helpers;
using GartaTro.Azure.Common.Models;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Collectors;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Model.AvailabilitySets;
using GartaTro.Cloud.Azure.Collector.Model.ContainerGroups;
using GartaTro.Cloud.Azure.Collector.Model.Databases;
using GartaTro.Cloud.Azure.Collector.Model.Disks;
using GartaTro.Cloud.Azure.Collector.Model.Kubernetes;
using GartaTro.Cloud.Azure.Collector.Model.LoadBalancers;
using GartaTro.Cloud.Azure.Collector.Model.NetworkInterfaces;
using GartaTro.Cloud.Azure.Collector.Model.PublicIPAddresses;
using GartaTro.Cloud.Azure.Collector.Model.Registries;
using GartaTro.Cloud.Azure.Collector.Model.StorageAccounts;
using GartaTro.Cloud.Azure.Collector.Model.VirtualMachines;
using GartaTro.Cloud.Azure.Collector.Model.VirtualMachineScaleSets;
using GartaTro.Cloud.Azure.Collector.Model.VirtualNetworks;
using GartaTro.Cloud.Azure.Collector.Model.Websites;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Microsoft.Azure.Management.ResourceManager.Fluent.Core;
using Newtonsoft.Json;
using LogLevel = GartaTro.Cloud.Azure.Collector.Utilities.Logging.LogLevel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Azure
{
    /// <summary>
    /// Azure Asset.
    /// </summary>
    [AdaptorConfig(
        type: "AZURE",
        description: "Azure",
        extendedDescription: "Azure Asset collector",
        flags: AdaptorFlag.None,
        relevanceEvaluatorName: null,
        extendedInfo: @"{'ConfigClass':'GartaTro.AssetType.Azure.Config.AzureConfig, GartaTro.AssetType.Azure, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass': null}
                       ]
                      }")]

    public class AzureAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Supplies the ids and secret for both initialization and collection, and is set once in
        /// whichever constructor runs.
        /// </summary>
        private readonly AzureConfig _config;
        /// <summary>
        /// Not readonly because InitializationCallback creates a default AzureConnector when the
        /// second constructor was given null.
        /// </summary>
        private IAzureConnector _connection;

        /// <summary>
        /// Constructor for the Azure Asset Adapter.
        /// </summary>
        public AzureAdaptor(IAssetType assetType, AzureConfig config) : base(assetType, null)
        {
            Enforce.NotNull(config, nameof(config));

            _config = config;

            // Both constructors set the same target folder, so the only difference between them is
            // which connector is used.
            TargetFolder = "Collection";
            // The default connector is built from the same trace and config that the adaptor
            // itself uses.
            _connection = new AzureConnector(Trace, _config);

            Trace.Debug("New instance of AzureAdaptor created.");
        }

        /// <summary>
        /// Constructor for the Azure Asset Adapter.
        /// </summary>
        public AzureAdaptor(IAssetType assetType, AzureConfig config, IAzureConnector customConnector) : base(assetType, null)
        {
            Enforce.NotNull(config, nameof(config));

            _config = config;

            TargetFolder = "Collection";
            // The custom connector is not null-checked; a null value is replaced with a default
            // AzureConnector when InitializationCallback runs.
            _connection = customConnector;

            Trace.Debug("New instance of AzureAdaptor created.");
        }

        /// <summary>
        /// Initialize the Azure connection.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Initializing Azure Adaptor...");

            if (_connection == null)
            {
                _connection = new AzureConnector(Trace, _config);
            }

            // Host carries the client id and User carries the subscription id; this object is the
            // JSON that initialization returns.
            var azureInformation = new AzureInformation
            {
                Host = _config.ClientId,
                User = _config.SubscriptionId
            };

            Trace.Debug("Azure Adaptor is initialized.");
            // Progress reaches 100 and the JSON is returned only if validation returns without
            // throwing.
            _connection.ValidateCredentials();

            progress.Report((ProgressDetails)100d);
            return JObject.FromObject(azureInformation);
        }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Collecting Configuration...");

            // The step handler announces the gathering step and is completed once the inventory
            // entry has been added.
            var progress = new StepProgressHandler(progressReport, 3, Trace);

            progress.NextStep("Gathering information...");
            // Collect reports percentages directly to the original progressReport, not through the
            // step handler.
            var result = await Collect(progressReport, cancellationToken);
            // On cancellation the method returns without adding an entry or completing the step
            // progress, so the consumer gets nothing for this run.
            if (cancellationToken.IsCancellationRequested)
                return;

            // The whole inventory becomes a single temp file named inventory.json, and
            // ExcelGenerator looks it up by the substring "inventory".
            await consumer.Add(await MakeManifestEntry<TempFile>("inventory.json", JObject.FromObject(result)), cancellationToken);

            progress.Complete();

            Trace.Info("Configuration Collected successfully.");
        }

        private async Task<object> Collect(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            AzureResources azureResources = null;

            // Converts the collector library's progress type to the framework's by casting each
            // ProgressPercentage to ProgressDetails. Progress<T> runs this callback on the
            // synchronization context captured here, or on the thread pool if there is none.
            var progress = new Progress<Cloud.Azure.Collector.Utilities.Progress.IProgressDetails>(prg =>
            {
                progressReport.Report((ProgressDetails)prg.ProgressPercentage);
            });

            // These credentials are copied from config for the client factory; the connector
            // created in the constructors takes no part in collection.
            var credentials = new Credentials
            {
                ClientId = _config.ClientId,
                ClientSecret = _config.ClientSecret,
                SubscriptionId = _config.SubscriptionId,
                TenantId = _config.TenantId
            };

            var collectorConfig = new Cloud.Azure.Collector.Model.Config();

            // Every region name known to the Fluent SDK's Region class is added, so the collectors
            // are configured with all regions rather than a subset.
            collectorConfig.AllRegions.AddRange(Region.Values.Select(r => r.Name).ToList());

            using (var logger = new AzureLogger(Trace))
            {
                // One client factory, built from these credentials, is shared by all fourteen
                // collectors and by the aggregating AzureCollector.
                var clientFactory = new AzureClientFactory(logger, credentials);

                var virtualMachinesCollector = new VirtualMachinesCollector(collectorConfig, logger, clientFactory);
                var disksCollector = new DisksCollector(collectorConfig, logger, clientFactory);
                var loadBalancersCollector = new LoadBalancersCollector(collectorConfig, logger, clientFactory);
                var storageAccountsCollector = new StorageAccountsCollector(collectorConfig, logger, clientFactory);
                var virtualNetworksCollector = new VirtualNetworksCollector(collectorConfig, logger, clientFactory);
                var virtualMachineScaleSetsCollector = new VirtualMachineScaleSetsCollector(collectorConfig, logger, clientFactory);
                var availabilitySetsCollector = new AvailabilitySetsCollector(collectorConfig, logger, clientFactory);
                var networkInterfacesCollector = new NetworkInterfacesCollector(collectorConfig, logger, clientFactory);
                var publicIPAddressesCollector = new PublicIPAddressesCollector(collectorConfig, logger, clientFactory);
                var databasesCollector = new DatabasesCollector(collectorConfig, logger, clientFactory);
                var kubernetesCollector = new KubernetesCollector(collectorConfig, logger, clientFactory);
                var registriesCollector = new RegistriesCollector(collectorConfig, logger, clientFactory);
                var containerGroupsCollector = new ContainerGroupsCollector(collectorConfig, logger, clientFactory);
                var websitesCollector = new WebsitesCollector(collectorConfig, logger, clientFactory);

                // The nested using blocks dispose the logger scope first, then the collector, and
                // the logger last, so the logger is still open while the collector is disposed.
                using (var collector = new AzureCollector(collectorConfig, logger, clientFactory,
                    virtualMachinesCollector,
                    disksCollector,
                    loadBalancersCollector,
                    storageAccountsCollector,
                    virtualNetworksCollector,
                    virtualMachineScaleSetsCollector,
                    availabilitySetsCollector,
                    networkInterfacesCollector,
                    publicIPAddressesCollector,
                    databasesCollector,
                    kubernetesCollector,
                    registriesCollector,
                    containerGroupsCollector,
                    websitesCollector))
                using (new LoggerScope(logger, LogLevel.Info, "Collecting all Azure resources"))
                {
                    // This result is the only value carried out of the using blocks; any exception
                    // thrown here reaches GatherAsync after everything has been disposed.
                    azureResources = await collector.GetAzureResourcesAsync(progress, cancellationToken);
                }
            }

            return azureResources;
        }
    }
}
