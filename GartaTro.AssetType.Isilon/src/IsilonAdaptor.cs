/*
 * Collects configuration and performance data from an Isilon cluster over its REST API and passes
 * each response to a manifest consumer as a JSON entry. The constructor checks the config and
 * builds a connector unless one is injected. InitializationCallback authenticates, reads the API
 * version and stores the cluster config in the shared IsilonInformation, which the gather methods
 * then read. The config gather calls Initialize and then reads cluster, node, snapshot,
 * statistics, storage pool and patch endpoints. The performance gather runs the config gather,
 * polls current statistics about every five seconds, and writes consolidated records in batches.
 * Authenticate keeps a session deadline so that repeated calls only post credentials again once
 * the deadline has passed.
 */
using GartaTro.AssetType.Isilon.Config;
using GartaTro.AssetType.Isilon.Exceptions;
using GartaTro.AssetType.Isilon.Helpers;
using GartaTro.AssetType.Isilon.Resources;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Isilon.Models;

namespace GartaTro.AssetType.Isilon
{
    /// <summary>
    /// Registers the adaptor under "ISILON" with two gather types: 'configAndPerformance', which
    /// takes IsilonGatherOptions, and 'config', which has no options class.
    /// </summary>
    [AdaptorConfig("ISILON", "GartaTro.AssetType.Isilon",
                  "GartaTro Collector asset type collector implementation for Isilon", AdaptorFlag.None, null,
                  @"{'ConfigClass':'GartaTro.AssetType.Isilon.Config.IsilonConfig, GartaTro.AssetType.Isilon, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'configAndPerformance', 'OptionsClass':'GartaTro.AssetType.Isilon.Config.IsilonGatherOptions, GartaTro.AssetType.Isilon, Version=1.0.0.0'},
                        {'GatherType':'config', 'OptionsClass': null}
                       ]
                      }")]
    public class IsilonAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// The constructor ensures Host and Username are not blank and Password is not null before
        /// this field is set.
        /// </summary>
        private readonly IsilonConfig _config;
        /// <summary>
        /// Not readonly because InitializationCallback creates a new connector when this field is
        /// null.
        /// </summary>
        private IIsilonConnector _connection;
        /// <summary>
        /// Shared state: host and user are set at construction, the session response is added by
        /// Authenticate, and the API version and cluster config are added during initialization. It
        /// is serialized as the initialization result.
        /// </summary>
        private readonly IsilonInformation _isilonInformation;
        /// <summary>
        /// Starts as DateTime.MinValue, so the first Authenticate call always posts a session
        /// request.
        /// </summary>
        private DateTime _authenticationDeadline;
        /// <summary>
        /// Taken from the cluster config "name" and passed to the performance configuration. It
        /// stays null if the name is absent.
        /// </summary>
        private string _clusterName;
        /// <summary>
        /// Passes a null connector, so the main constructor builds a default IsilonConnector.
        /// </summary>
        public IsilonAdaptor(IAssetTypeInformation assetType, IsilonConfig config)
            : this(assetType, config, null)
        {
        }

        /// <summary>
        /// Accepts an optional connector, for example a substitute used in place of a live cluster.
        /// </summary>
        public IsilonAdaptor(IAssetTypeInformation assetType, IsilonConfig config, IIsilonConnector connector)
            : base(assetType, null)
        {
            // The checks run before any field is assigned, so an invalid config throws before the
            // adaptor holds any state.
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNullOrWhitespace(config.Username, nameof(config.Username));
            Enforce.NotNull(config.Password, nameof(config.Password));
            _config = config;
            TargetFolder = "Collection";
            _connection = connector ??
                         new IsilonConnector(Trace, _config);
            // Only Host and User are known here. ApiVersion, ClusterConfig and ConnectionInfo are
            // filled in once calls to the cluster succeed.
            _isilonInformation = new IsilonInformation
            {
                Host = _config.Host,
                User = _config.Username
            };
            Trace.Debug("New instance of IsilonAdaptor created.");
        }
        #region Adaptor Callbacks

        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress,
                                                                      CancellationToken cancellationToken)
        {
            //This handles initializing an Isilon Adaptor that has been deserialized from a storage medium
            if (_connection == null)
            {
                _connection = new IsilonConnector(Trace, _config);
            }

            Trace.Debug("Initializing Isilon Adaptor...");
            // The three steps match the three NextStepProgress calls below: authentication, the
            // version request and the cluster config request.
            var progressReport = new StepProgressHandler(progress, 3, Trace);
            await Authenticate(progressReport.NextStepProgress("Authenticating"), cancellationToken);
            Trace.Debug("Isilon Adaptor is initialized.");
            //Get API Version
            var response = await _connection.GetAsync("platform/latest", progressReport.NextStepProgress(), cancellationToken);
            _isilonInformation.ApiVersion = response["latest"].ToString();
            // The version is checked before the cluster config request, so an unsupported or
            // unexpected cluster fails before any further calls.
            CheckVersion(_isilonInformation.ApiVersion, response);

            //Cluster Config
            _isilonInformation.ClusterConfig = await _connection.GetAsync("platform/3/cluster/config", progressReport.NextStepProgress(), cancellationToken);
            // The null-conditional operator leaves _clusterName null when the config has no "name"
            // field, and nothing is thrown.
            _clusterName = _isilonInformation.ClusterConfig["name"]?.ToString();
            progressReport.Complete();
            // Null members such as an unset ApiVersion are left out of the returned JObject.
            return JObject.FromObject(_isilonInformation, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Only the part before the first '.' is parsed. "8.2" gives 8 and passes, "2.1" gives 2
        /// and throws as unsupported, and a non-numeric value throws with the raw response in the
        /// inner exception.
        /// </summary>
        private void CheckVersion(string latest, JObject response)
        {
            if (int.TryParse(latest.Split('.').First(), out var versionNumber) == false)
            {
                throw new IsilonConnectorException("Unable to retrieve latest version",
                                                        new IsilonConnectorException(
                                                            $"platform/latest did not return expected JSON format. Failed to connect to the Isilon cluster. Response was: {response}"));
            }

            if (versionNumber < 3)
            {
                throw new IsilonConnectorException("This version of Isilon (version: " + latest +
                                                        ") is not currently supported.");
            }
        }

        private Task Authenticate(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // The finally block runs as soon as a task is returned, so 100% is reported before the
            // background session POST has finished, or at once when the cached session is reused.
            try
            {
                // While the current UTC time is earlier than the stored deadline, no request is
                // made. This makes calling Authenticate on every polling iteration cheap.
                if (DateTime.UtcNow < _authenticationDeadline)
                {
                    // Token has not expired.
                    return Task.CompletedTask;
                }

                // The connector call is blocked on with .Result inside Task.Run. The cancellation
                // token passed to Task.Run only stops the work if it is cancelled before the work
                // starts.
                return Task.Run(() =>
                {
                    // The password is turned into a string only inside this callback, where it is
                    // used to build the session payload.
                    Encryption.HandleSecureString(_config.Password, str =>
                    {
                        // Serialized to JSON with the members username, password and services, and
                        // the session requested for the "platform" service.
                        var payload = new { username = _config.Username, password = str, services = new[] { "platform" } };

                        var response = _connection.PostAsync("session/1/session",
                                        JObject.FromObject(payload,
                                        new JsonSerializer
                                        {
                                            NullValueHandling = NullValueHandling.Ignore
                                        }), progressReport, cancellationToken).Result;
                        // Each new session overwrites ConnectionInfo, so the initialization result
                        // holds the session response obtained during initialization.
                        _isilonInformation.ConnectionInfo = response;
                        int timeoutAbsolute;
                        // Example: timeout_absolute 14400 sets the deadline 14340 seconds from
                        // now. A missing value, a value that does not parse, or 60 or less falls
                        // through to the one-hour renewal.
                        if (!response.TryGetValue("timeout_absolute", out var token) || !int.TryParse(token.ToString(), out timeoutAbsolute))
                        {
                            Trace.Info($"session/1/session return a not expected value for timeout_absolute. POST request result: {response}");
                            timeoutAbsolute = 0;
                        }
                        // Renew one minute before the absolute timeout, or after one hour if no usable timeout was returned.
                        _authenticationDeadline = timeoutAbsolute > 60 ?
                            DateTime.UtcNow.AddSeconds(timeoutAbsolute - 60) :
                            DateTime.UtcNow.AddHours(1);
                    });
                }, cancellationToken);
            }
            finally
            {
                //Even if there is a failure we want to report progress like all went well - it should be resilient either way
                progressReport.Report(new ProgressDetails(100));
            }
        }

        /// <summary>
        /// Sends the cluster config already held in _isilonInformation, then node configs, every
        /// snapshot page, the snapshot summary, three statistics queries, storage pools and
        /// patches, each as a MemoryBlob entry.
        /// </summary>
        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Collecting Configuration...");

            var progress = new StepProgressHandler(progressReport, 3, Trace);
            await Initialize(progress.NextStepProgress(), cancellationToken);

            //Cluster Config
            progress.NextStep(Language.GatherAsync_Gathering_Version);
            // Reuses the cluster config loaded during initialization instead of requesting it
            // again.
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("ClusterConfig.json", _isilonInformation.ClusterConfig), cancellationToken);

            //Node Config
            var deviceArray = (JArray)_isilonInformation.ClusterConfig["devices"];
            //The api returns node configs from all of the nodes seen in the last week, not just the nodes in the cluster. So we limit the collection to nodes that have the is_up flag set to true.
            if (deviceArray!= null)
            {
                // Each device's lnn value is used in both the file name and the URL. For example,
                // lnn 2 produces NodeConfig_2.json from platform/3/cluster/nodes/2.
                foreach (var deviceId in deviceArray)
                {
                    // A missing is_up field gives null, which does not equal true, so that device
                    // is skipped.
                    if (deviceId["is_up"]?.Value<bool>() == true)
                    {
                        var lnn = deviceId["lnn"];
                        await consumer.Add(await MakeManifestEntry<MemoryBlob>($"NodeConfig_{lnn}.json",
                               await _connection.GetAsync($"platform/3/cluster/nodes/{lnn}", progress.NextStepProgress(), cancellationToken)),
                                                                cancellationToken);
                    }
                }
            }
            //Snapshots
            var i = 0;
            // Not initialized here. The loop either assigns it or leaves through break before the
            // while condition reads it.
            string resume ;
            var snapshotUri = "platform/3/snapshot/snapshots";
            // Paging: each page is written first (Snapshot0.json, Snapshot1.json, and so on), and
            // its resume token is appended to the next request. The loop ends when "resume" is
            // absent or blank, so Snapshot0.json is always written.
            do
            {
                var response =await _connection.GetAsync(snapshotUri, progress.NextStepProgress(), cancellationToken);
                await consumer.Add(await MakeManifestEntry<MemoryBlob>($"Snapshot{i}.json", response), cancellationToken);
                if (!response.TryGetValue("resume", out var token)) break;
                resume = token.ToString();
                i++;
                snapshotUri = "platform/3/snapshot/snapshots?resume=" + resume;
            } while (!string.IsNullOrWhiteSpace(resume));
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("ClusterConfig_SnapshotSummary.json",await _connection.GetAsync("platform/3/snapshot/snapshots-summary", progress.NextStepProgress(), cancellationToken)), cancellationToken);

            //Gets point in time SSD byte used srtatistics for the cluster  
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("SSD_ClusterStatistics.json",  
                await _connection.GetAsync("platform/1/statistics/current?keys=ifs.ssd.bytes.free,ifs.ssd.bytes.total,ifs.ssd.bytes.used", progress.NextStepProgress(), cancellationToken)), cancellationToken);
            
            //Gets point in time HDD byte used srtatistics for the cluster
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("HDD_ClusterStatistics.json", 
                await _connection.GetAsync("platform/1/statistics/current?keys=ifs.bytes.avail,ifs.bytes.used,ifs.bytes.total", progress.NextStepProgress(), cancellationToken)), cancellationToken);

            // Unlike the two cluster-wide queries above, this one uses API version 3 and asks for
            // per-node root filesystem byte keys.
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("ClusterStatistics.json", 
                await _connection.GetAsync("platform/3/statistics/current?keys=node.sysfs.root.bytes.total,node.sysfs.root.bytes.avail,node.sysfs.root.bytes.used", progress.NextStepProgress(), cancellationToken)), cancellationToken);

            await consumer.Add(await MakeManifestEntry<MemoryBlob>("StoragePools.json",
                await _connection.GetAsync("platform/3/storagepool/storagepools", progress.NextStepProgress(), cancellationToken)), cancellationToken);

            await consumer.Add(await MakeManifestEntry<MemoryBlob>("Patches.json",
                await _connection.GetAsync("platform/3/upgrade/cluster/patch/patches", progress.NextStepProgress(), cancellationToken)), cancellationToken);

            progress.Complete(Language.GatherAsync_Complete);

            Trace.Info("Configuration Collected successfully.");
        }

        /// <summary>
        /// Duration is taken from options.DurationInSeconds. Statistics samples are collected until
        /// that time has passed, then the remaining records and a performance configuration are
        /// written as TempFile entries.
        /// </summary>
        public async Task GatherAsync(IsilonGatherOptions options, IManifestConsumer consumer,
            IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Collecting Configuration & Performance...");
            // Example: DurationInSeconds 600 gives 600/5 = 120, then 120*2 + 4 = 244 activities.
            // The handler below is given 246 steps.
            var estimatedGatherActivites = (int)(options.DurationInSeconds / 5) * 2 + 4;
            var progress = new StepProgressHandler(progressReport, estimatedGatherActivites + 2, Trace);
            await Initialize(progress.NextStepProgress(), cancellationToken);

            // The config gather receives a single step of this handler as its own progress.
            await GatherAsync(consumer, progress.NextStepProgress(Language.GatherAsync_Config), cancellationToken);

            //Performance

            //PerfCollection initialization
            var perfFileCounter = 0;
            // Accumulates parsed samples between consolidations. OutputPerf(true) returns the
            // record for the current window.
            var isilonPerf = new IsilonPerf(Trace);
            var collectionStartTimestamp = DateTime.UtcNow;
            // The first consolidation happens on the first sample taken at least two minutes after
            // collection starts.
            var perfCollectionConsolidation = collectionStartTimestamp.AddMinutes(2); ;
            // Buffer of consolidated records, written out and cleared in batches.
            var perf = new PerformanceRecords { Records = new List<PerformanceRecord>() };
            var endTime = (DateTime.UtcNow).AddSeconds(options.DurationInSeconds);
            var collectionTimestamp = DateTime.UtcNow;
            // Each iteration renews the session if needed, fetches current statistics for all
            // devices (degraded=True, timeout=15), passes them to IsilonPerf, consolidates when
            // due, and waits out the rest of a five-second interval.
            while (collectionTimestamp <= endTime)
            {
                await Authenticate(progress.NextStepProgress(), cancellationToken);
                var response = await _connection.GetAsync(
                    "platform/1/statistics/current?keys=node.protostats.nfs3,node.protostats.smb1,node.protostats.http,node.protostats.siq,node.protostats.smb2,node.protostats.nfs4,node.protostats.lsass_in,node.protostats.lsass_out,node.protostats.papi,cluster.net.ext.bytes.in.rate,cluster.net.ext.bytes.out.rate,node.clientstats.active.ftp,node.clientstats.active.hdfs,node.clientstats.active.http,node.clientstats.active.nfs3,node.clientstats.active.nfs4,node.clientstats.active.nlm,node.clientstats.active.papi,node.clientstats.active.siq,node.clientstats.active.smb1,node.clientstats.active.smb2,node.clientstats.connected.ftp,node.clientstats.connected.hdfs,node.clientstats.connected.http,node.clientstats.connected.nfs,node.clientstats.connected.nlm,node.clientstats.connected.papi,node.clientstats.connected.siq,node.clientstats.connected.smb,node.ifs.cache.oldest_page_age,cluster.net.ext.errors.in.rate,cluster.net.ext.errors.out.rate,ifs.bytes.avail,ifs.bytes.used,ifs.bytes.total&degraded=True&timeout=15&devid=all",
                    progress.NextStepProgress(), cancellationToken);
                try
                {
                    // Any failure while converting or processing the payload is logged with the
                    // raw response and rethrown as IsilonConnectorException, which ends the whole
                    // gather.
                    isilonPerf.ProcessPerformanceInfo(response.ToObject<StatsInfo>());
                }
                catch (Exception e)
                {
                    Trace.Error($"Failed to parse payload {response}", e);
                    throw new IsilonConnectorException("An error occurred collecting data from the Isilon appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.", e);
                }

                // Example: starting at t=0, a sample at t=121 triggers consolidation and sets the
                // next one for t=241. The schedule follows actual sample times, not fixed
                // two-minute marks.
                if (collectionTimestamp >= perfCollectionConsolidation)
                {
                    // A null result adds nothing to the buffer.
                    var outputPerf = isilonPerf.OutputPerf(true);
                    if (outputPerf != null)
                    {
                        perf.Records.Add(outputPerf);
                    }

                    // A file is written when the 11th record arrives: perf1.json, then perf2.json,
                    // and so on. At the two-minute cadence, each file covers about 22 minutes.
                    if (perf.Records.Count > 10)
                    {
                        await consumer.Add(
                            await MakeManifestEntry<TempFile>($"perf{++perfFileCounter}.json",
                                JToken.FromObject(perf, new JsonSerializer
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                })),
                            cancellationToken);
                        // Cleared only after the entry has been created and added, so no record is
                        // written to two files.
                        perf.Records.Clear();
                    }

                    perfCollectionConsolidation = collectionTimestamp.AddMinutes(2);
                }

                // Example: if the request took 2 seconds, the loop waits 3 more. If it took over 5
                // seconds, the next sample starts at once. Cancelling the token ends the wait.
                if (collectionTimestamp.AddSeconds(5) > DateTime.UtcNow)
                {
                    await Task.Delay(collectionTimestamp.AddSeconds(5) - DateTime.UtcNow,
                        cancellationToken);
                }

                // Taken after the wait, so the loop runs once more whenever this time is still
                // within endTime.
                collectionTimestamp = DateTime.UtcNow;
            }

            progress.NextStep("Saving remaining Records");
            // The last partial window is added to any unsaved records, and a file is written
            // whenever at least one record is waiting.
            var lastPerf = isilonPerf.OutputPerf(true);
            if (lastPerf != null)
            {
                // Added to the buffer only when the last window produced a record.
                perf.Records.Add(lastPerf);
            }
            if (perf.Records.Any())
            {
                await consumer.Add(
                    await MakeManifestEntry<TempFile>($"perf{++perfFileCounter}.json",
                        JToken.FromObject(perf,
                            new JsonSerializer
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            })), cancellationToken);
            }

            progress.NextStep("Saving Perf Config");
            // Written on every run, even if no perf files were produced. A null cluster name is
            // passed through unchanged.
            await consumer.Add(
                await MakeManifestEntry<TempFile>("perfconfig.json",
                    JObject.FromObject(isilonPerf.GetPerformanceConfiguration(_clusterName),
                        new JsonSerializer
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        })), cancellationToken);

            progress.Complete(Language.GatherAsync_Complete);
            Trace.Info("Configuration&Performance Collected successfully.");
        }

        #endregion
    }
}
