/*
 * Connects to a storage management service through a connector and reads the storage arrays and
 * FluidFS clusters it reports, then gathers configuration, storage usage and historical IO
 * performance for one array into a manifest consumer as JSON temp files. InitializationCallback
 * fills the shared _assetInfo object. GatherAsync picks the array instance id, awaits the base
 * Initialize step, and then runs a fixed sequence of collections. GetResourceList fetches each
 * resource's instance list, writes it to the consumer and caches its ids in _resourceIds.
 * CollectStorageUsage and CollectResourcePerformance reuse those cached ids to make one request
 * per id. The cache is cleared at the start of each gather.
 */
using GartaTro.AssetType.Compellent.Config;
using GartaTro.AssetType.Compellent.Helper;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Interfaces = GartaTro.Collector.Next.Interfaces;
using Common = GartaTro.Collector.Common;

namespace GartaTro.AssetType.Compellent
{
    /// <summary>
    /// The JSON descriptor names the config class and two gather types; only 'scConfig' declares an
    /// options class, CompellentGatherOptions, which is the type taken by the second GatherAsync
    /// overload.
    /// </summary>
    [AdaptorConfig("COMPELLENT", "Compellent", "Compellent Asset collector", Interfaces.AdaptorFlag.None, null, @"{'ConfigClass':'GartaTro.AssetType.Compellent.Config.CompellentConfig, GartaTro.AssetType.Compellent, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass': null},
                        {'GatherType':'scConfig', 'OptionsClass': 'GartaTro.AssetType.Compellent.Config.CompellentGatherOptions, GartaTro.AssetType.Compellent, Version=1.0.0.0'}
                       ]
                      }")]
    public class CompellentAdaptor : AssetAdaptorBase
    {
        private readonly CompellentConfig _config;
        private readonly ICompellentConnector _connection;
        /// <summary>
        /// Holds host, user, connection info, arrays and FluidFS clusters; InitializationCallback
        /// fills it and returns it as JSON, and the gather methods read Arrays and FluidFSClusters
        /// from it.
        /// </summary>
        private readonly CompellentInformation _assetInfo;

        public CompellentAdaptor(Interfaces.IAssetType assetType, CompellentConfig config)
            : this(assetType, config, null)
        { }

        /// <summary>
        /// Host and Username must be non-blank, but Password is only checked for null, so an empty
        /// password passes these checks.
        /// </summary>
        public CompellentAdaptor(Interfaces.IAssetType assetType, CompellentConfig config, ICompellentConnector connector)
            : base(assetType, null)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNullOrWhitespace(config.Username, nameof(config.Username));
            Enforce.NotNull(config.Password, nameof(config.Password));

            _config = config;
            TargetFolder = "Collection";
            // A supplied connector is used as is; only when none is given is a CompellentConnector
            // built from Trace and the config.
            _connection = connector ?? new CompellentConnector(Trace, _config);

            _assetInfo = new CompellentInformation()
            {
                Host = _config.Host,
                User = _config.Username,
            };

            Trace.Debug($"New instance of Compellent Adaptor created.");
        }

        /// <summary>
        /// Progress is split into three steps: connecting, arrays and FluidFS clusters. The
        /// connection is made only while ConnectionInformation is null, so a repeated call reuses
        /// it but still re-reads arrays and clusters.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<Common.Interfaces.IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(_connection, nameof(_connection));

            StepProgressHandler initProgress = new StepProgressHandler(progress, 3, Trace);

            if(_assetInfo.ConnectionInformation == null)
            {
                Trace.Debug("Initializing Compellent Adaptor...");
                _assetInfo.ConnectionInformation = await _connection.Connect(initProgress.NextStepProgress("Connecting..."), cancellationToken);
            }

            // require connecting to the DSM and not the SC directly
            if (_config.OnlyDsmAllowed && _assetInfo.ConnectionInformation.Provider != "EnterpriseManager")
            {
                // The logged JSON is the whole _assetInfo object, so it includes host and user
                // along with the provider details.
                Trace.Error($"Attempting to connect to SC instead of DSM. Info: {JObject.FromObject(_assetInfo)}");
                var msg = $"Currently GartaTro can only connect to a Dell Storage Manager (DSM) Data Collector, not the SC Series array directly " +
                    $"\r\n\r\n" +
                    $"Provider: {_assetInfo.ConnectionInformation.Provider} v{_assetInfo.ConnectionInformation.ProviderVersion}.\r\n" +
                    $"Please retry using a DSM Data Collector hostname or IP";
                // Throwing here ends initialization before any arrays or clusters are read.
                throw new Exceptions.CompellentConnectorException(msg);
            }

            // The array names come from the StorageCenterList of the ApiConnection object
            _assetInfo.Arrays = (await _connection.Get($"ApiConnection/ApiConnection/{_assetInfo.ConnectionInformation.InstanceId}/StorageCenterList", initProgress.NextStepProgress("Getting Arrays"), cancellationToken, false)).ToObject<IEnumerable<CompellentArray>>();

            // The arrays request is not optional, but this one is, so the connector may return
            // null; the null-conditional then leaves FluidFSClusters null rather than failing.
            _assetInfo.FluidFSClusters = (await _connection.Get($"FluidFs/FluidFsCluster", initProgress.NextStepProgress("Getting Fluid FS Clusters"), cancellationToken, true))?.ToObject<IEnumerable<CompellentFluidFSCluster>>();

            Trace.Debug($"Compellent Adaptor is initialized.");
            initProgress.Complete();
            return JObject.FromObject(_assetInfo);
        }

        /// <summary>
        /// Uses the first array found during initialization; with no arrays the id is null and the
        /// overload's Enforce check throws.
        /// </summary>
        public override Task GatherAsync(IManifestConsumer consumer, IProgress<Common.Interfaces.IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            return GatherAsync(new CompellentGatherOptions
            {
                ScInstanceId = _assetInfo.Arrays?.FirstOrDefault()?.InstanceId,
            }, consumer, progressReport, cancellationToken);
        }

        /// <summary>
        /// Collects into the consumer for the array named by options.ScInstanceId, with both a null
        /// options object and a blank id falling back to the first known array.
        /// </summary>
        public async Task GatherAsync(CompellentGatherOptions options, IManifestConsumer consumer, IProgress<Common.Interfaces.IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Collecting Configuration...");
            if (options == null)
            {
                options = new CompellentGatherOptions
                {
                    ScInstanceId = _assetInfo.Arrays?.FirstOrDefault()?.InstanceId,
                };
            }
            else if (string.IsNullOrWhiteSpace(options.ScInstanceId))
            {
                options.ScInstanceId = _assetInfo.Arrays?.FirstOrDefault()?.InstanceId;
            }

            // Every later request filters by this id, so gathering stops here if no array could be
            // chosen.
            Enforce.NotNullOrWhitespace(options.ScInstanceId, nameof(options.ScInstanceId));
            // The id cache is keyed by resource name only, not by array, so clearing it keeps ids
            // from an earlier gather from being reused for this one.
            _resourceIds.Clear();

            // The 18 steps are Initialize, five lists, three usage collections, four performance
            // collections, four optional lists and the FluidFS volume step.
            StepProgressHandler progress = new StepProgressHandler(progressReport, 18, Trace);

            await Initialize(progress.NextStepProgress("Initialize"), cancellationToken);

            // Collect List of FluidFS Clusters
            await consumer.Add(await MakeManifestEntry<TempFile>("FluidFsCluster_list.json", _assetInfo.FluidFSClusters == null ? new JArray() : JArray.FromObject(_assetInfo.FluidFSClusters)), cancellationToken);

            // These list calls also fill the cache, so a later call for the same resource returns
            // the cached ids without another request or another list file.
            await GetResourceList("ScEnclosure", options.ScInstanceId, consumer, progress.NextStepProgress("ScEnclosure"), cancellationToken);
            await GetResourceList("ScDisk", options.ScInstanceId, consumer, progress.NextStepProgress("ScDisk"), cancellationToken);
            await GetResourceList("ScDiskClass", options.ScInstanceId, consumer, progress.NextStepProgress("ScDiskClass"), cancellationToken);

            await GetResourceList("ScControllerPortIscsiConfiguration", options.ScInstanceId, consumer, progress.NextStepProgress("ScControllerPortIscsiConfiguration"), cancellationToken);
            await GetResourceList("ScControllerPortFibreChannelConfiguration", options.ScInstanceId, consumer, progress.NextStepProgress("ScControllerPortFibreChannelConfiguration"), cancellationToken);

            await CollectStorageUsage("StorageCenter", options.ScInstanceId, consumer, progress.NextStepProgress("StorageCenter"), cancellationToken);
            // ScVolume is listed here and again for performance below; the second call reuses the
            // cached ids.
            await CollectStorageUsage("ScVolume", options.ScInstanceId, consumer, progress.NextStepProgress("ScVolume"), cancellationToken);
            await CollectStorageUsage("ScStorageTypeTier", options.ScInstanceId, consumer, progress.NextStepProgress("ScStorageTypeTier"), cancellationToken);

            await CollectResourcePerformance("ScController", options.ScInstanceId, consumer, progress.NextStepProgress("ScController performance"), cancellationToken);
            await CollectResourcePerformance("ScControllerPort", options.ScInstanceId, consumer, progress.NextStepProgress("ScControllerPort performance"), cancellationToken);
            await CollectResourcePerformance("ScControllerPortType", options.ScInstanceId, consumer, progress.NextStepProgress("ScControllerPortType performance"), cancellationToken);
            await CollectResourcePerformance("ScVolume", options.ScInstanceId, consumer, progress.NextStepProgress("ScVolume performance"), cancellationToken);

            // added optional collections
            {
                // Optional lists tolerate a null reply from the connector; an empty JSON array is
                // written in that case.
                await GetResourceList("ScLiveVolume", options.ScInstanceId, consumer, progress.NextStepProgress("ScLiveVolume"), cancellationToken, true);
                await GetResourceList("ScReplay", options.ScInstanceId, consumer, progress.NextStepProgress("ScReplay"), cancellationToken, true);
                await GetResourceList("ScVolumeConfiguration", options.ScInstanceId, consumer, progress.NextStepProgress("ScVolumeConfiguration"), cancellationToken, true);
                await GetResourceList("ScDataReductionProfile", options.ScInstanceId, consumer, progress.NextStepProgress("ScDataReductionProfile"), cancellationToken, true);
            }


            // Add FluidFsNasVolume.json
            await GetResourceListForFluidFs("FluidFsNasVolume", consumer, progress.NextStepProgress("FluidFsNasVolume"), cancellationToken, true);

            // Closes the overall progress once the last collection has finished.
            progress.Complete("Collection Complete");

            Trace.Info("Configuration and Performance collected successfully.");
        }

        /// Like GetResourceList, except resource ID is based off of the ClusterId of FluidFS
        private async Task GetResourceListForFluidFs(string resource, IManifestConsumer consumer, IProgress<Common.Interfaces.IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional = false)
        {
            // With no FluidFS clusters nothing is added to the consumer and the progress step
            // receives no reports.
            if (_assetInfo.FluidFSClusters != null && _assetInfo.FluidFSClusters.Any())
            {
                foreach (var fluidFsCluster in _assetInfo.FluidFSClusters)
                {
                    // One request per cluster, all sharing the same progress reporter; for
                    // resource "FluidFsNasVolume" and ClusterId 7 the file is
                    // "FluidFsNasVolume_7_list.json".
                    var url = $"FluidFs/{resource}?clusterId={fluidFsCluster.ClusterId}";
                    var resources = (JArray) await _connection.Get(url, progressReport, cancellationToken, optional);
                    await consumer.Add(await MakeManifestEntry<TempFile>($"{resource}_{fluidFsCluster.ClusterId}_list.json", resources ?? new JArray()), cancellationToken);
                }
            }
        }



        /// <summary>
        /// Fetches one resource with optional set to false and writes the reply as entryName plus
        /// ".json".
        /// </summary>
        private async Task Collect(string resource, string entryName, IManifestConsumer consumer, IProgress<Common.Interfaces.IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            await consumer.Add(
                await MakeManifestEntry<TempFile>($"{entryName}.json", await _connection.Get(resource, progressReport, cancellationToken, false)),
                cancellationToken);
        }

        /// <summary>
        /// Both the outer and inner dictionaries are keyed by the resource name, so each inner
        /// dictionary holds at most one entry, and the array id plays no part in the key.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string[]>> _resourceIds =
            new Dictionary<string, Dictionary<string, string[]>>();

        /// <summary>
        /// Returns the instance ids of a resource, fetching and writing "resource_list.json" only
        /// on the first call per resource since the last clear.
        /// </summary>
        private async Task<string[]> GetResourceList(string resource, string scInstanceId, IManifestConsumer consumer, IProgress<Common.Interfaces.IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional = false)
        {
            Dictionary<string, string[]> scResourceIds;
            if (!_resourceIds.TryGetValue(resource, out scResourceIds))
            {
                scResourceIds = new Dictionary<string, string[]>();
                _resourceIds.Add(resource, scResourceIds);
            }

            string[] resourceIds;
            if (!scResourceIds.TryGetValue(resource, out resourceIds))
            {
                // A null array id requests the resource unfiltered; in the gather flow the id has
                // already been enforced non-blank.
                var url = scInstanceId == null ? $"StorageCenter/{resource}" : $"StorageCenter/{resource}?ScSerialNumber={scInstanceId}";

                var json = await _connection.Get(url, progressReport, cancellationToken, optional);

                // An optional request can yield null, which is written as an empty array.
                var resources = (JArray)json;
                await consumer.Add(await MakeManifestEntry<TempFile>($"{resource}_list.json", resources ?? new JArray()), cancellationToken);

                // A null reply returns no ids and is not cached, so a later call for the same
                // resource requests it again and writes the list file again.
                if (resources == null)
                {
                    return Array.Empty<string>();
                }

                // Each element must carry an "instanceId" field; if it is missing, ToString is
                // called on null and throws.
                resourceIds = resources.Select(x => x["instanceId"].ToString()).ToArray();
                scResourceIds[resource] = resourceIds;
            }

            return resourceIds;
        }

        /// <summary>
        /// Posts a historical IO query for each instance id of the resource and writes one
        /// "resource_id_perf.json" per id, such as "ScController_A_perf.json" for id "A".
        /// </summary>
        private async Task CollectResourcePerformance(string resource, string scInstanceId, IManifestConsumer consumer, IProgress<Common.Interfaces.IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // The list fetch gets a throwaway Progress, so only the per-id posts advance the
            // caller's progress.
            var resourceIds = await GetResourceList(resource, scInstanceId, consumer, new Progress<Common.Interfaces.IProgressDetails>(), cancellationToken);

            // With no ids the handler is made with zero steps and the loop does nothing.
            var perfProgress = new StepProgressHandler(progressReport, resourceIds.Length, Trace);

            foreach (var id in resourceIds)
            {
                await consumer.Add(
                    await MakeManifestEntry<TempFile>($"{resource}_{id}_perf.json",
                    await _connection.Post($"StorageCenter/{resource}/{id}/GetHistoricalIoUsage",
                                           JObject.FromObject(_historicalFilter),
                                           perfProgress.NextStepProgress(id),
                                           cancellationToken)),
                    cancellationToken);
            }
        }

        /// <summary>
        /// For resource "ScVolume" and id "12" this requests
        /// "StorageCenter/ScVolumeStorageUsage/12" and writes "ScVolume_12_StorageUsage.json".
        /// </summary>
        private async Task CollectStorageUsage(string resource, string scInstanceId, IManifestConsumer consumer, IProgress<Common.Interfaces.IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Ids come from the cache when an earlier step already listed this resource, as
            // happens for nothing before it here but for ScVolume in the performance step after.
            var resourceIds = await GetResourceList(resource, scInstanceId, consumer, new Progress<Common.Interfaces.IProgressDetails>(), cancellationToken);

            var resourceProgress = new StepProgressHandler(progressReport, resourceIds.Length, Trace);

            foreach (var id in resourceIds)
            {
                await Collect($"StorageCenter/{resource}StorageUsage/{id}",
                              $"{resource}_{id}_StorageUsage",
                              consumer, resourceProgress.NextStepProgress(id), cancellationToken);
            }

            // Marks this resource's usage step finished even when there were no ids.
            resourceProgress.Complete();
        }

        /// <summary>
        /// Serialized with JObject.FromObject for each performance post: last week's history with
        /// IO, MB/s and latency included.
        /// </summary>
        private readonly object _historicalFilter = new
        {
            HistoricIndex = "LastWeek",
            IncludeIo = true,
            IncludeMbps = true,
            IncludeLatency = true,
        };
    }
}
