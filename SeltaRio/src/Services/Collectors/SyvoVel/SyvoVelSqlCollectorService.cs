/*
 * Receives WMI server discovery callbacks and runs SQL Server collections for the instances found.
 * HandleCallback sends added and removed server payloads to the instance manager, which keeps
 * discovered instances keyed by server UUID. ProcessInstances later takes that map and collects
 * every instance concurrently, logging each failure by its type so that one failing instance does
 * not stop the others. Each collection gets an asset adaptor and gathers config or performance
 * data into manifest entries. It then builds and uploads the output through the manifest consumer
 * handler and removes the per-run performance folder afterwards.
 */
using GartaTro.AssetType.SqlServer;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using SeltaRio.Services.Collectors.SyvoVel.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;

namespace SeltaRio.Services.Collectors.SyvoVel
{
    public class SyvoVelSqlCollectorService : ISyvoVelSqlCollectorService
    {
        /// <summary>
        /// Topics are compared ignoring case, so "WmiServer" matches as well.
        /// </summary>
        private const string WmiServerCallbackTopic = "wmiserver";
        private const string WmiServerRemovedCallbackTopic = "wmiserverremoved";
        private readonly ITrace _logger;
        private readonly IWmiInstanceManager _wmiInstanceManager;
        private readonly IManifestConsumerHandler _manifestConsumerHandler;
        private readonly IWorkloadsSqlSyvoVelAssetCreator _assetAdaptorFactory;

        public SyvoVelSqlCollectorService(ITrace logger, IWmiInstanceManager instanceManager, IManifestConsumerHandler manifestConsumerHandler, IWorkloadsSqlSyvoVelAssetCreator assetAdaptorFactory)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(instanceManager, nameof(instanceManager));
            Enforce.NotNull(manifestConsumerHandler, nameof(manifestConsumerHandler));
            Enforce.NotNull(assetAdaptorFactory, nameof(assetAdaptorFactory));

            _logger = logger;
            _wmiInstanceManager = instanceManager;
            _manifestConsumerHandler = manifestConsumerHandler;
            _assetAdaptorFactory = assetAdaptorFactory;
        }

        /// <summary>
        /// A null or blank target is ignored, and so is any topic other than the two WMI topics.
        /// </summary>
        public void HandleCallback(string target, string jsonPayload)
        {
            if (string.IsNullOrWhiteSpace(target))
            {
                return;
            }

            if (target.Equals(WmiServerCallbackTopic, StringComparison.CurrentCultureIgnoreCase))
            {
                Enforce.NotNullOrWhitespace(jsonPayload, $"");
                AddWmiServer(jsonPayload);
                return;
            }

            if (target.Equals(WmiServerRemovedCallbackTopic, StringComparison.CurrentCultureIgnoreCase))
            {
                Enforce.NotNullOrWhitespace(jsonPayload, $"");
                RemoveWmiServer(jsonPayload);
            }
        }

        private void AddWmiServer(string jsonPayload)
        {
            Enforce.NotNullOrWhitespace(jsonPayload, "Invalid json payload");

            // Every property of WmiCallbackEventModel is marked Required.Always, so a payload
            // missing eventName, source or data makes deserialization throw. That exception leaves
            // HandleCallback, because AddInstances catches only failures during discovery.
            WmiCallbackEventModel model = JsonConvert.DeserializeObject<WmiCallbackEventModel>(jsonPayload);

            // Discovery runs synchronously, so the callback returns only after the server's
            // instances have been queried.
            _wmiInstanceManager.AddInstances(model);
            _logger.Debug($"WMI server discovered {model.Data.Uuid} - {model.Data.ServerAddress}");
        }

        private void RemoveWmiServer(string jsonPayload)
        {
            Enforce.NotNullOrWhitespace(jsonPayload, "Invalid json payload");
            WmiCallbackEventModel model = JsonConvert.DeserializeObject<WmiCallbackEventModel>(jsonPayload);

            // This drops every instance recorded for the server UUID at once; instances are not
            // matched one by one.
            _wmiInstanceManager.RemoveInstances(model);
            _logger.Debug($"WMI server removed {model.Data.Uuid} - {model.Data.ServerAddress}");
        }

        /// <summary>
        /// Flattens all servers' option lists and starts one Task.Run per instance, so instances on
        /// every server are collected in parallel. For example, two servers with three and two
        /// instances start five tasks. Each task catches and logs its own exception, so
        /// Task.WhenAll finishes once all instances are done, even when some of them failed.
        /// </summary>
        public async Task ProcessInstances(IDictionary<Guid, List<SqlSyvoVelGatherOptions>> instances, CancellationToken token)
        {
            Enforce.NotNull(instances, nameof(instances));

            var tasks = instances.SelectMany(entry => entry.Value)
                .ToList()
                .Select(gatherOptions =>
                {
                    return Task.Run(async () =>
                    {
                        try
                        {
                            await  GatherAndGenerateCollectionOutput(gatherOptions, token).ConfigureAwait(continueOnCapturedContext: false);
                        }
                        catch (Exception ex)
                        {
                            switch (ex)
                            {
                                // TaskCanceledException derives from OperationCanceledException,
                                // so cancellations thrown by awaited calls are logged here at info
                                // level rather than as errors.
                                case OperationCanceledException ope:
                                    _logger.Info("Operation cancelled for instance :" + gatherOptions.InstanceName + " with Exception message:" + ex.Message); break;
                                case WorkloadsWmiConfigException ex1:
                                    _logger.Warn($"{nameof(WorkloadsWmiConfigException)} - Could not collect config for instance: {gatherOptions.InstanceName} on server with UUID {gatherOptions.ServerUuid}. {ex1.Message}");
                                    break;
                                case DirectoryNotFoundException dir:
                                    _logger.Error("Directory holding files deleted. Collection Aborted " + dir.Message);
                                    break;
                                case FileNotFoundException file:
                                    _logger.Error("File dependencies were deleted. Collection aborted with error message : " + file.Message);
                                    break;
                                default:
                                    _logger.Error($"Error when collecting instance: {gatherOptions.InstanceName} on server with UUID {gatherOptions.ServerUuid}.", ex);
                                    // The detailed host and domain listing goes only to the debug
                                    // log; the error log gets just the instance name and UUID.
                                    _logger.Debug(GetDebugMessageForInstanceCollectionError(gatherOptions), ex);
                                    break;
                            }
                        }
                    }, token);
                });

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Runs one instance collection. It gets an adaptor, gathers entries, then generates and
        /// uploads output from the same entry list, in that order. The finally block runs even when
        /// any of these steps throws or is cancelled.
        /// </summary>
        private async Task GatherAndGenerateCollectionOutput(SqlSyvoVelGatherOptions gatherOptions, CancellationToken cancellationToken)
        {
            string performanceRunDirectory = null;
            try
            {
                IProgress<double> progress = new Progress<double>();
                List<IManifestEntry> collectionEntries = new List<IManifestEntry>();

                IAssetAdaptor assetAdaptor =
                    await _assetAdaptorFactory.GetAssetAdaptor(gatherOptions.WmiConnectionOptions, cancellationToken);

                // CollectPerformance chooses between the "performance" and "config" gather types
                // passed to the adaptor.
                string collectionType = gatherOptions.CollectPerformance ? "performance" : "config";

                // Performance runs write into a fresh random subfolder, e.g. a base of
                // C:\App\OpSQL becomes C:\App\OpSQL\<random name>, so concurrent instances get
                // separate folders. The options object is changed before it is serialized, so the
                // adaptor sees the subfolder. The integration service resets the base before each
                // collection, which keeps the nesting one level deep.
                if (gatherOptions.CollectPerformance)
                    gatherOptions.PerformanceFilesOutputDirectory = performanceRunDirectory = Path.Combine(gatherOptions.PerformanceFilesOutputDirectory, Path.GetRandomFileName());
                BlockingCollection<IManifestEntry> gatherOutputManifestFileEntries = await assetAdaptor.Gather(
                    collectionType,
                    JObject.FromObject(gatherOptions),
                    new Progress<double>(),
                    cancellationToken);
          
                // ToList copies the items in the returned collection at this moment.
                collectionEntries.AddRange(gatherOutputManifestFileEntries.ToList());

                // The generate and upload steps share the same progress object, which has no
                // handler.
                await _manifestConsumerHandler.GenerateSIOKIT(collectionEntries, progress, cancellationToken, gatherOptions);
                await _manifestConsumerHandler.UploadSIOKIT(collectionEntries, progress, cancellationToken, gatherOptions);
            }
            finally
            {
                // Only the per-run subfolder created above is deleted; the shared base folder of
                // config-only runs is left in place.
                if (performanceRunDirectory != null && Directory.Exists(performanceRunDirectory))
                    Directory.Delete(performanceRunDirectory, true);
            }
        }

        /// <summary>
        /// The verbatim string keeps its line breaks and source indentation, so the debug log shows
        /// one line per field.
        /// </summary>
        private static string GetDebugMessageForInstanceCollectionError(SqlSyvoVelGatherOptions connectOptions)
        {
            return $@"Error when collecting instance - 
            - Instance: {connectOptions.InstanceName} 
            - UUID: {connectOptions.ServerUuid}
            - Host: {connectOptions.WmiConnectionOptions.Host}
            - Domain: {connectOptions.WmiConnectionOptions.Domain}";
        }
    }

    /// <summary>
    /// JSON shape of a WMI server callback. All three properties must be present for
    /// deserialization to succeed, and Data supplies the UUID and server address used as the
    /// instance map key and in logs.
    /// </summary>
    public class WmiCallbackEventModel
    {
        [JsonProperty("eventName", Required = Required.Always)]
        public string EventName { get; set; }
        [JsonProperty("source", Required = Required.Always)]
        public string Source { get; set; }
        [JsonProperty("data", Required = Required.Always)]
        public WmiServerDataModel Data { get; set; }
    }
}
