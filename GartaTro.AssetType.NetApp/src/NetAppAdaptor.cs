/*
 * Collects a storage array's configuration and performance counters and hands them to a manifest
 * consumer as text and JSON entries. Initialization opens one SSH session, reads the hostname,
 * version and options, and fills the shared _info object. Its Is7Mode flag then decides every
 * later branch: which connector, which CLI commands, which XML API version and which option
 * parser. Gathering runs in a fixed order: configuration entries, an inventory of nodes,
 * aggregates and volumes, a baseline counter sample, timed samples batched into perf files, and a
 * final perfConfig.json. GetHostInfo must run before any gathering, because _responseHeader, _info
 * and _config.UseHttp are all set there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GartaTro.AssetType.NetApp.Config;
using GartaTro.AssetType.NetApp.Exceptions;
using GartaTro.AssetType.NetApp.Helper;
using GartaTro.AssetType.NetApp.Resources;
using GartaTro.AssetType.NetApp.ClusterMode;
using GartaTro.AssetType.NetApp.Models;
using Renci.SshNet.Common;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Progress;

namespace GartaTro.AssetType.NetApp
{
    /// <summary>
    /// The JSON declares two gather types, and only configAndPerformance names an options class;
    /// the options-free GatherAsync overload below supplies a default NetAppGatherOptions instead.
    /// </summary>
    [AdaptorConfig("NETAPP", "NetApp", "NetApp Asset collector",
        AdaptorFlag.None,
        null /* assemblyName */,
        @"{'ConfigClass':'GartaTro.AssetType.NetApp.Config.NetAppConfig, GartaTro.AssetType.NetApp, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass':null},
                        {'GatherType':'configAndPerformance', 'OptionsClass':'GartaTro.AssetType.NetApp.Config.NetAppGatherOptions, GartaTro.AssetType.NetApp, Version=1.0.0.0'}
                       ]
                      }")]
    public class NetAppAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Shared by every connector this class builds; GetHostInfo overwrites its UseHttp flag, so
        /// connectors created afterwards see the mode-dependent value rather than the configured
        /// one.
        /// </summary>
        private readonly NetAppConfig _config;
        /// <summary>
        /// Filled partly by the constructor and completed by GetHostInfo, then read by nearly every
        /// method; its Is7Mode flag selects between the 7-Mode and cluster-mode code paths
        /// throughout.
        /// </summary>
        private NetAppInformation _info;

        const string CollectionInstanceIdSufix = "Next";
        /// <summary>
        /// Number of samples buffered before AddPerformanceEntry writes them out together as one
        /// perfN.json entry.
        /// </summary>
        const uint MaxPerfRecordsPerFile = 10;
        /// <summary>
        /// Samples not yet written. It stays null until the first sample arrives and is reset to
        /// null by each flush, so a fresh list is started after every file.
        /// </summary>
        private List<NetAppPerformanceEntry> _pendingPerformanceEntries;
        /// <summary>
        /// Numbers the perf files; it is pre-incremented on each flush, so the first file written
        /// is perf1.json.
        /// </summary>
        private uint _perfEntryCounter = 0;

        /// <summary>
        /// Polling step of the wait loop in GatherPerformanceAsync; its Seconds part (5) also sizes
        /// the progress steps expected per interval.
        /// </summary>
        private TimeSpan _waitingReportEvery = new TimeSpan(0, 0, 5);

        /// <summary>
        /// Reply to a blank command sent right after connecting. RemoveResponseHeader drops as many
        /// leading lines from later replies as this text contains newlines; null or empty means
        /// nothing is dropped.
        /// </summary>
        private string _responseHeader = null;

        /// <summary>
        /// The base receives null as its second argument. At this point _info holds only connection
        /// settings, and it gains hostname, version and mode during initialization.
        /// </summary>
        public NetAppAdaptor(IAssetType assetType, NetAppConfig config) : base(assetType, null)
        {
            Enforce.NotNull(config, nameof(config));
            _config = config;
            _info = new NetAppInformation
            {
                Host = _config.Host,
                Port = _config.Port,
                User = _config.User
            };
            TargetFolder = "InstanceNext";

            Trace.Debug("New instance of NetAppAdaptor created.");
        }

        /// <summary>
        /// Optional injected connector; when set, both Get*Connector methods return it instead of
        /// building a new one.
        /// </summary>
        private INetAppConnector _netApp = null;
        /// <summary>
        /// Chains to the main constructor and then stores the connector that replaces creation of
        /// new ones.
        /// </summary>
        public NetAppAdaptor(IAssetType assetType, NetAppConfig config, INetAppConnector netAppConnector)
            : this(assetType, config)
        {
            _netApp = netAppConnector;
        }

        /// <summary>
        /// Until GetHostInfo sets HostName, the first constructor argument falls back to "primary";
        /// that is what the initialization connector receives.
        /// </summary>
        public INetAppConnector GetCModeConnector()
        {
            return _netApp ?? new NetAppCModeConnector(_info.HostName ?? "primary", Trace, _config);
        }
        public INetAppConnector Get7ModeConnector()
        {
            return _netApp ?? new NetApp7ModeConnector(_info.HostName ?? "primary", Trace, _config);
        }
        /// <summary>
        /// A new builder is created on every access, each built from the current _config and Trace.
        /// </summary>
        private INetAppClusterModeQueryBuilder NetAppClusterModeQueryBuilder => new NetAppClusterModeQueryBuilder(_config, Trace);




        /* Initialization */
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            Trace.Debug("Initializing NetApp Adaptor...");

            // Two steps: creating the connection and reading host info.
            var progress = new StepProgressHandler(progressReport, 2, Trace);

            /* Connection settings */
            progress.NextStep("Creating connection...");
            // The connector is disposed as soon as host info is read; every later phase opens its
            // own connection.
            using (var connector = Get7ModeConnector()/* treat it as 7 mode just to be able to retrieve "version" */)
            {
                await GetHostInfo(connector, progress.NextStepProgress("Get Host Info"), cancellationToken);
            }

            Trace.Debug("NetApp Adaptor is initialized.");

            progress.Complete();

            // The completed _info, including mode and parsed version parts, becomes the
            // initialization result as JSON.
            return JObject.FromObject(_info);
        }

        /// <summary>
        /// Order matters here: the header is captured first so later replies can be trimmed, the
        /// version is parsed before GetOptions because option parsing branches on Is7Mode, and
        /// UseHttp is set last from the parsed mode.
        /// </summary>
        private async Task GetHostInfo(INetAppConnector connector, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var progress = new StepProgressHandler(progressReport, 6, Trace);
            {
                // this is just to get the header, in the 7mode, ssh connection prompt can print a header with info about the machine
                // we usually ignore it, but to avoid messing other data,
                // we fetch it first and remove from the subsequentials replies
                var response = await connector.RunCommand(
                                        " ",
                                        progress.NextStepProgress("Testing for response header"),
                                        cancellationToken,
                                        true, 30);
                // Stored before any other command, because every later call that passes
                // RemoveResponseHeader counts its lines from this value.
                _responseHeader = response;
            }

            // Host Name
            _info.HostName = (await connector.RunCommand(
                                    "hostname",
                                    progress.NextStepProgress("Getting HostName"),
                                    cancellationToken,
                                    false, 30, RemoveResponseHeader)).Trim();

            // Version
            _info.Version = (await connector.RunCommand(
                                    "version",
                                        progress.NextStepProgress("Getting version"),
                                        cancellationToken,
                                        false, 30, RemoveResponseHeader)).Trim();
            // Example: for a reply "X 8.2.1 7-Mode", the groups give major 8, minor 2, release "1"
            // and the token "7-Mode"; for "X 9.8P1: ..." they give 9, 8, "P1" and an empty fourth
            // group. The five-second timeout bounds matching time.
            var regex = new Regex(@" ([0-9]+)\.([0-9]+)\.*([0-9A-Z]*) *([a-zA-Z0-9\-]*)", RegexOptions.None, TimeSpan.FromSeconds(5));
            var match = regex.Match(_info.Version);
            _info.NetAppVersion = match.Value.Trim();
            // If the reply has no match, the groups are empty and int.Parse throws a
            // FormatException, which fails initialization.
            _info.VersionMajor = int.Parse(match.Groups[1].Value);
            _info.VersionMinor = int.Parse(match.Groups[2].Value);
            _info.VersionRel = match.Groups[3].Value;
            // Any major version below 8 counts as 7-Mode; from 8 upward only an explicit "7-Mode"
            // token does, so "8.2.1 7-Mode" is 7-Mode and "9.8P1" is cluster mode.
            _info.Is7Mode = (_info.VersionMajor < 8 || match.Groups[4].Value == "7-Mode");

            // NetAppMode takes one of exactly two strings; the cluster-mode configuration path
            // later compares against "Cluster Mode" literally.
            _info.NetAppMode = _info.Is7Mode ? "7-Mode" : "Cluster Mode";

            // Called only after Is7Mode is set, because GetOptions picks its line parser from that
            // flag.
            var arrayOptions = await GetOptions(connector, progress.NextStepProgress("Getting array options"), cancellationToken);

            if (_info.Is7Mode)
            {
                _info.IsUsingHttpForPerformance = true;

                //7mode in ha
                //retrieves en0a address
                _info.PartnerHostName = (await connector.RunCommand("cf partner", progress.NextStepProgress("Getting Partner Host Name"), cancellationToken, false, 30, RemoveResponseHeader)).Trim();

                // The partner address comes from the parsed options table, looked up by option
                // name. When it is missing, PartnerHost stays empty and the partner node is
                // skipped in both configuration and entity gathering.
                if (arrayOptions.TryGetValue("cf.hw_assist.partner.address", out var partnerHost))
                {
                    _info.PartnerHost = partnerHost;
                }
                else
                {
                    Trace.Warn("Partner host is not available");
                }

                if (arrayOptions.TryGetValue("cf.hw_assist.enable", out var ha))
                {
                    // Only the exact value "on" enables HA. Any other value, or a missing option,
                    // leaves Is7ModeInHa false, and partner gathering needs both this flag and a
                    // partner address.
                    _info.Is7ModeInHa = ha == "on";
                }
                else
                {
                    Trace.Warn("Not in HA mode");
                }
            }
            else
            {
                // Cluster mode skips the partner lookup but still advances one step, so both paths
                // consume the same number of steps.
                progress.NextStep();
            }

            // hack to make ssh requests work
            // In 7mode API reports info not reliable for HTTP request. by using SSH, it becomes reliable
            _config.UseHttp = _info.Is7Mode;

            progress.Complete();
        }

        public override Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Runs with a freshly constructed default NetAppGatherOptions, because this entry
            // point receives no options.
            return GatherAsync(new NetAppGatherOptions(), consumer, progress, cancellationToken);
        }

        public Task GatherAsync(NetAppGatherOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));
            Enforce.NotNull(options, nameof(options));

            // Raises the frequency in place, so the caller's options object also shows the new
            // value. It also keeps the division in GatherPerformanceAsync away from zero.
            if (options.FrequencyInSeconds < 20) // if we have timeout of 20s, we should have at least this frequency
            {
                options.FrequencyInSeconds = 20;
            }

            // Both overloads end up in GatherPerformanceAsync, which always gathers configuration
            // first. Sampling is skipped entirely when DurationInSeconds is zero, because the
            // deadline then equals the baseline time.
            return GatherPerformanceAsync(options, consumer, progress, cancellationToken);
        }

        private async Task GatherPerformanceAsync(NetAppGatherOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Integer division: 3600 s at a 60 s frequency gives 60 steps, and 100 s at 60 s gives
            // 1.
            uint perfTotalSteps = (options.DurationInSeconds / options.FrequencyInSeconds);
            var progress = new StepProgressHandler(progressReport, (int)perfTotalSteps + 4/* config(1) initialization(1) perf(1) reporting(1) */, Trace);

            Trace.Info($"Config Gathering phase");
            // Taken before configuration gathering and written to perfConfig.json as
            // CollectionStart.
            DateTime collectionStart = DateTime.UtcNow;
            await GatherConfigurationAsync(consumer, progress.NextStepProgress(), cancellationToken);

            // The entity list maps counter instances to nodes, aggregates and volumes. Cluster
            // mode also builds its counter queries from it.
            IEnumerable<NetAppEntity> entities = await GetNetAppEntities(progress.NextStepProgress("Getting Entities"), cancellationToken);

            DateTime performanceStart = DateTime.UtcNow;
            // Materialized once, so the repeated sampling calls and the final perfConfig.json do
            // not re-enumerate the sequence.
            var netAppEntities = entities as NetAppEntity[] ?? entities?.ToArray() ?? new NetAppEntity[0];
            if (netAppEntities.Length == 0 && !_info.Is7Mode)
            {
                // Cluster mode builds its counter queries from the entities: without any, only the
                // configuration is gathered.
                Trace.Warn("No entities, performance is not gathered");
                progress.Complete();
                return;
            }
            // The baseline sample is never written out. It only becomes previousPerf, so the first
            // saved sample has a prior reading to be built from.
            var previousPerf = await GetPerformanceCounters(netAppEntities, null,
                                            progress.NextStepProgress("Perf Baseline"),
                                            cancellationToken);
            DateTime lastCollectionTimestamp = DateTime.UtcNow;

            try
            {
                // The deadline counts from the end of the baseline, not from collection start.
                // With a 120 s duration and a 60 s frequency, samples land about 60 s and 120 s
                // after the baseline; the second ends at or past the deadline, so exactly two are
                // saved.
                DateTime deadline = lastCollectionTimestamp.AddSeconds(options.DurationInSeconds);
                Trace.Info($"Performance Gathering phase");
                // Expected steps per interval: with a 60 s frequency and 5 s polling this is 3 +
                // 12 = 15, which covers the wait ticks plus gathering and saving.
                long expectedStepsDuringPerformance = 3 + options.FrequencyInSeconds / _waitingReportEvery.Seconds;
                while (lastCollectionTimestamp < deadline)
                {
                    var performanceProgress = new StepProgressHandler(progress.NextStepProgress(), (int)expectedStepsDuringPerformance, Trace);
                    // Each interval is measured from when the previous sample finished, so time
                    // spent gathering adds to the spacing instead of shortening the wait.
                    DateTime delay = lastCollectionTimestamp.AddSeconds(options.FrequencyInSeconds);
                    Trace.Info($"Next Performance gathering in {(int)(delay - DateTime.UtcNow).TotalSeconds} seconds");
                    // Polls in 5 s steps, so the wait can overshoot its target by up to 5 s.
                    // Task.Delay throws on cancellation, which leaves the loop through the catch
                    // below.
                    while (DateTime.UtcNow < delay)
                    {
                        performanceProgress.NextStep("waiting...");
                        await Task.Delay(_waitingReportEvery, cancellationToken);
                    }

                    Trace.Info($"Gathering Performance counters...");

                    var perf = await GetPerformanceCounters(netAppEntities, previousPerf,
                                            performanceProgress.NextStepProgress("Gathering Performance"),
                                            cancellationToken);
                    lastCollectionTimestamp = DateTime.UtcNow;

                    await AddPerformanceEntry(consumer, perf,
                                                performanceProgress.NextStepProgress("Saving perf record"),
                                                cancellationToken);

                    // Each sample becomes the previous one for the next, so every entry is built
                    // relative to the sample just before it.
                    previousPerf = perf;

                    performanceProgress.Complete();
                }
            }
            catch (OperationCanceledException)
            {
                // Only cancellation is absorbed here. Any other exception propagates past the
                // flush below, and the buffered samples are not written.
                Trace.Info("Operation was cancelled. We have enough data to send");
            }
            // CancellationToken.None lets buffered samples still be written after the gathering
            // token was cancelled.
            await FlushPerformanceEntries(consumer,
                                                progress.NextStepProgress("Flush performance entries"),
                                                CancellationToken.None);

            // When DurationInSeconds is zero no perf files exist, so perfConfig.json is left out
            // as well.
            if (options.DurationInSeconds > 0)
            {// we collected some perf data, then we include config also
                // The returned progress object is discarded; the call only advances the step
                // counter.
                progress.NextStepProgress("Saving perf config");
                await consumer.Add(
                                await FlushPerformanceConfig(
                                        netAppEntities,
                                        options, collectionStart, performanceStart),
                                CancellationToken.None);
            }

            progress.Complete();
        }


        #region Configuration
        private async Task GatherConfigurationAsync(IManifestConsumer entries, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Dispatches on the mode parsed at initialization; the two paths run different CLI
            // commands and produce differently named entries.
            if (!_info.Is7Mode)
            {
                await GatherConfigurationCModeAsync(entries, progressReport, cancellationToken);
            }
            else
            { // 7-mode
                await GatherConfiguration7ModeAsync(entries, progressReport, cancellationToken);
            }
        }

        /// <summary>
        /// Each reply from the command table becomes its own text entry named after the table's
        /// second element; for example, the reply to "df -S" is saved as DfS.txt.
        /// </summary>
        private async Task GatherConfigurationCModeAsync(IManifestConsumer entries, IProgress<IProgressDetails> progressReport, CancellationToken cancellation)
        {
            (string command, string entryName, bool optional)[] commandsAndNames =
            {
                ("version", "VersionCli", false),
                ("system node show", "SystemNodeShow", false),
                ("df", "Df", false),
                ("df -S", "DfS", false),
                ("volume show", "VolumeShow", false),
                ("disk show", "DiskShow", false),
                ("node external-cache show", "NodeExternalCacheShow", true),
                ("system feature-usage show-summary", "SystemFeatureUsageShowSummary", false),
                ("system services web show", "WebAccess", false),
            };

            var progress = new StepProgressHandler(
                progressReport,
                5 + commandsAndNames.Length,
                Trace);

            // we can't touch node without initialize ApiName
            await Initialize(progress.NextStepProgress("Initialization"), cancellation);

            // Version and hostname entries are built from _info as parsed at initialization, not
            // from the CLI replies gathered below.
            await entries.Add(await VersionEntry(), cancellation);
            await entries.Add(await HostnameEntry(), cancellation);

            using (var connection = GetCModeConnector())
            {
                // Both session settings run on this connection before any data command, so every
                // reply read below is produced under them. They are run as optional commands.
                await connection.RunCommand("set -confirmations off", progress.NextStepProgress(), cancellation, true, 30);
                await connection.RunCommand("set -rows 0", progress.NextStepProgress(), cancellation, true, 30);

                // Read with header trimming; AddNodesClusterMode then relies on the exact line
                // layout of this reply to find node names.
                var nodes = await connection.RunCommand("system node show -fields node", progress.NextStepProgress("get nodes"), cancellation, false, 30, RemoveResponseHeader);
                await AddNodesClusterMode(
                                        connection,
                                        entries,
                                        nodes,
                                        progress.NextStepProgress("Add Nodes"),
                                        cancellation);

                // The third tuple element is passed as RunCommand's optional argument; node
                // external-cache show is the only optional command in the table.
                foreach ((string command, string entryName, bool optional) in commandsAndNames)
                {

                    var text = await connection.RunCommand(command, progress.NextStepProgress("getting " + entryName), cancellation, optional, 30, RemoveResponseHeader);
                    await entries.Add(await MakeManifestEntry<TempFile>(entryName + ".txt", text), cancellation);
                }

                // The cluster image and LUN listings are optional commands, and their entries are
                // added with whatever text the command returned.
                var clusterImage = await connection.RunCommand("cluster image show", progress.NextStepProgress("getting ClusterImageShow"), cancellation, true, 30, RemoveResponseHeader);
                await entries.Add(await MakeManifestEntry<TempFile>("ClusterImageShow.txt", clusterImage), cancellation);

                var lunShow = await connection.RunCommand("lun show", progress.NextStepProgress("getting lun show"), cancellation, true, 30, RemoveResponseHeader);
                await entries.Add(
                                    await MakeManifestEntry<TempFile>("LunShow.txt", lunShow),
                                    cancellation);

                // This path only runs when Is7Mode is false, so the mode test always holds here.
                // Versions 8.0 to 8.3 and 9.0 to 9.2 throw: 9.1 stops gathering, while 9.3 and 8.4
                // continue. The check comes after the entries above were handed to the consumer,
                // so those stay added.
                if ((_info.NetAppMode == "Cluster Mode") && (
                    ((_info.VersionMajor == 8) && (new int[] { 0, 1, 2, 3 }.Contains(_info.VersionMinor))) ||
                    (_info.VersionMajor == 9 && new int[] { 0, 1, 2 }.Contains(_info.VersionMinor))
                    ))
                {
                    throw new NetAppUnsupportedOnTapVersionException(Language.Unsupported_OnTap_Version);
                }


                // The newer field list is tried first as an optional command. A null reply is the
                // signal to retry with the older list, so the choice is made by the array's answer
                // rather than by the parsed version.
                var storageAggregate = await connection.RunCommand(
                        StorageAggregateCommandAboveVersion9_9,
                        progress.NextStepProgress("getting storage aggregate"),
                        cancellation,
                        true, 30, RemoveResponseHeader);

                if (storageAggregate == null)
                {
                    storageAggregate = await connection.RunCommand(
                            StorageAggregateCommandBelowVersion9_9,
                            progress.NextStepProgress("getting storage aggregate with different flags"),
                            cancellation,
                            true, 30, RemoveResponseHeader);

                }
                await entries.Add(await MakeManifestEntry<TempFile>("StorageAggregate.txt", storageAggregate), cancellation);



                // Same try-newer-then-older pattern, here for the cumulated efficiency report; a
                // null reply triggers the fallback.
                var storageAggregateCumulativeEfficiency = await connection.RunCommand(
                        StorageAggregateCumulatedEfficiencyCommandAboveVersion9_9,
                        progress.NextStepProgress("getting storage aggregate cumulated efficiency"),
                        cancellation,
                        true, 30, RemoveResponseHeader);

                if (storageAggregateCumulativeEfficiency == null)
                {
                    storageAggregateCumulativeEfficiency = await connection.RunCommand(
                            StorageAggregateCumulatedEfficiencyCommandBelowVersion9_9,
                            progress.NextStepProgress("getting storage aggregate cumulated efficiency with different flags"),
                            cancellation,
                            true, 30, RemoveResponseHeader);
                }
                await entries.Add(await MakeManifestEntry<TempFile>("StorageAggregateCumulatedEfficiency.txt", storageAggregateCumulativeEfficiency), cancellation);

                // Run as a required command, unlike the two efficiency reports above, and without
                // the privilege prefix.
                var storageAggrShow = await connection.RunCommand(
                        StorageAggregateShowSpaceCommand,
                        progress.NextStepProgress("getting storage aggregate show space"),
                        cancellation,
                        false, 30, RemoveResponseHeader);

                await entries.Add(await MakeManifestEntry<TempFile>("StorageAggregateShowSpace.txt", storageAggrShow), cancellation);

                var storageAggShow = await connection.RunCommand(
                        StorageAggregateShowCommand,
                        progress.NextStepProgress("getting storage aggregate show"),
                        cancellation,
                        false, 30, RemoveResponseHeader);

                await entries.Add(await MakeManifestEntry<TempFile>("StorageAggregateShow.txt", storageAggShow), cancellation);
            }

            Trace.Info($"Configuration Collected successfully.");
            progress.Complete();
        }

        /// <summary>
        /// The privilege switch and the report are joined by a semicolon, so both go out as one
        /// command line. Compared with the older list, this one reports the data reduction totals
        /// without snapshots and flexclones.
        /// </summary>
        private const string StorageAggregateCommandAboveVersion9_9 = "set -privilege advanced;" +
                             "storage aggregate show-efficiency -fields" +
                             " aggregate,node" +
                             ",total-data-reduction-logical-used-wo-snapshots-flexclones" +
                             ",total-data-reduction-physical-used-wo-snapshots-flexclones" +
                             ",total-data-reduction-efficiency-ratio-wo-snapshots-flexclones" +
                             ",total-logical-used" +
                             ",total-physical-used" +
                             ",total-storage-efficiency-ratio" +
                             ",total-data-reduction-logical-used-wo-snapshots" +
                             ",total-data-reduction-physical-used-wo-snapshots" +
                             ",total-data-reduction-efficiency-ratio-wo-snapshots" +
                             ",aggr-data-reduction-storage-efficiency-ratio" +
                             ",volume-dedupe-zero-pattern-saved" +
                             ",volume-efficiency-saved-ratio" +
                             ",volume-compression-saved" +
                             ",volume-compression-saved-ratio" +
                             ",snapshot-logical-used" +
                             ",snapshot-physical-used" +
                             ",snapshot-volume-data-reduction-storage-efficiency-ratio" +
                             ",flexclone-volume-logical-used" +
                             ",flexclone-volume-physical-used" +
                             ",flexclone-volume-data-reduction-storage-efficiency-ratio" +
                             ",volume-logical-used" +
                             ",volume-physical-used" +
                             ",volume-data-reduction-storage-efficiency-ratio";

        /// <summary>
        /// Used only when the newer list yields a null reply. It reports the total-data-reduction
        /// fields in place of the without-snapshots variants.
        /// </summary>
        private const string StorageAggregateCommandBelowVersion9_9 = "set -privilege advanced;" +
                                "storage aggregate show-efficiency -fields" +
                                " aggregate,node" +
                                ",total-logical-used" +
                                ",total-physical-used" +
                                ",total-storage-efficiency-ratio" +
                                ",aggr-data-reduction-storage-efficiency-ratio" +
                                ",volume-dedupe-zero-pattern-saved" +
                                ",volume-efficiency-saved-ratio" +
                                ",volume-compression-saved" +
                                ",volume-compression-saved-ratio" +
                                ",snapshot-logical-used" +
                                ",snapshot-physical-used" +
                                ",snapshot-volume-data-reduction-storage-efficiency-ratio" +
                                ",flexclone-volume-logical-used" +
                                ",flexclone-volume-physical-used" +
                                ",flexclone-volume-data-reduction-storage-efficiency-ratio" +
                                ",total-data-reduction-physical-used" +
                                ",total-data-reduction-logical-used" +
                                ",total-data-reduction-efficiency-ratio" +
                                ",volume-logical-used" +
                                ",volume-physical-used" +
                                ",volume-data-reduction-storage-efficiency-ratio";

        /// <summary>
        /// Sent as a single command with no privilege change; its reply is saved as
        /// StorageAggregateShowSpace.txt.
        /// </summary>
        private const string StorageAggregateShowSpaceCommand = "storage aggregate show-space -fields physical-used,used-including-snapshot-reserve";

        /// <summary>
        /// Fallback for the cumulated report; it differs from the newer list only in its three data
        /// reduction fields.
        /// </summary>
        private const string StorageAggregateCumulatedEfficiencyCommandBelowVersion9_9 = "set -privilege advanced;" +
                                                 "storage aggregate show-cumulated-efficiency -fields" +
                                                     " total-logical-used" +
                                                     ",total-physical-used" +
                                                     ",total-storage-efficiency-ratio" +
                                                     ",total-data-reduction-logical-used" +
                                                     ",total-data-reduction-physical-used" +
                                                     ",total-data-reduction-efficiency-ratio" +
                                                     ",snapshot-logical-used" +
                                                     ",flexclone-volume-logical-used";

        /// <summary>
        /// Tried first for the cumulated report; a null reply switches to the older list above.
        /// </summary>
        private const string StorageAggregateCumulatedEfficiencyCommandAboveVersion9_9 = "set -privilege advanced;" +
                                        "storage aggregate show-cumulated-efficiency -fields" +
                                            " total-logical-used" +
                                            ",total-physical-used" +
                                            ",total-storage-efficiency-ratio" +
                                            ",total-data-reduction-logical-used-wo-snapshots-flexclones" +
                                            ",total-data-reduction-physical-used-wo-snapshots-flexclones" +
                                            ",total-data-reduction-efficiency-ratio-wo-snapshots-flexclones" +
                                            ",snapshot-logical-used" +
                                            ",flexclone-volume-logical-used";

        /// <summary>
        /// Plain aggregate listing with a fixed field set; its reply is saved as
        /// StorageAggregateShow.txt.
        /// </summary>
        private const string StorageAggregateShowCommand = "storage aggr show -fields aggregate,size,availsize,percent-used,volcount,node,raidstatus";

        /// <summary>
        /// Gathers the primary node first, then the partner only when HA is on and a partner
        /// address was found. Each node gets its own connection, which is disposed before the next
        /// one opens.
        /// </summary>
        private async Task GatherConfiguration7ModeAsync(IManifestConsumer entries, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var progress = new StepProgressHandler(progressReport, 3, Trace);

            // we can't touch node without initialize ApiName
            await Initialize(progress.NextStepProgress("Initialization"), cancellationToken);

            await entries.Add(await VersionEntry(), cancellationToken);
            var entry = await HostnameEntry();
            // Clears the target folder on this hostname entry only; the cluster-mode path adds its
            // hostname entry unchanged.
            entry.TargetFolder = "";
            await entries.Add(entry, cancellationToken);

            // try/finally is used instead of using because the same variable is reused for the
            // partner connection below.
            var primaryConnection = Get7ModeConnector();
            try
            {
                // The primary node's files are named after _info.HostName.
                await GatherNodeConfiguration7Mode(_info.HostName, entries, primaryConnection, progress.NextStepProgress("primary node"), cancellationToken);
            }
            finally
            {
                primaryConnection?.Dispose();
            }

            if (_info.Is7ModeInHa && !string.IsNullOrWhiteSpace(_info.PartnerHost))
            {
                primaryConnection = Get7ModePartnerConnector();
                try
                {
                    // The partner's files are named after its connector's InstanceId, which
                    // Get7ModePartnerConnector sets from PartnerHostName.
                    await GatherNodeConfiguration7Mode(primaryConnection.InstanceId, entries, primaryConnection, progress.NextStepProgress("partner node"), cancellationToken);
                }
                finally
                {
                    primaryConnection?.Dispose();
                }

            }

            Trace.Info($"Configuration Collected successfully.");
            progress.Complete();
        }

        private Task<IManifestEntry> VersionEntry()
        {
            // Example: version "8.2.1 7-Mode" on a 7-Mode array writes "8.2.1
            // 7-Mode\r\n7-Mode\r\n".
            return MakeManifestEntry<MemoryBlob>("version.txt", $"{_info.NetAppVersion}\r\n{_info.NetAppMode}\r\n");
        }
        private Task<IManifestEntry> HostnameEntry()
        {
            return MakeManifestEntry<MemoryBlob>("hostname.txt", _info.HostName);
        }
        /// <summary>
        /// Combines two command replies in one file, separated by "### GARTATRO SECTION" marker
        /// lines; for host nodeA the file is VolStatusDiskShow7_nodeA.txt.
        /// </summary>
        private async Task<IManifestEntry> GetVolStatusDiskShow7Mode(INetAppConnector connector, string hostname, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var progress = new StepProgressHandler(progressReport, 2, Trace);

            TempFile tmpFile = (TempFile)await MakeManifestEntry<TempFile>(
                                                        "VolStatusDiskShow7_" + hostname + ".txt",
                                                        $"### GARTATRO SECTION: Hostname: {hostname}\n");
            await tmpFile.AddContent($"### GARTATRO SECTION: VolStatusR\n");
            await tmpFile.AddContent(await connector.RunCommand("vol status -r", progress.NextStepProgress(), cancellationToken, false, 30, RemoveResponseHeader));
            await tmpFile.AddContent($"### GARTATRO SECTION: DiskShow\n");
            await tmpFile.AddContent(await connector.RunCommand("disk show", progress.NextStepProgress(), cancellationToken, false, 30, RemoveResponseHeader));

            return tmpFile;
        }

        /// <summary>
        /// The file name is entryName + "7_" + hostname, so Df on nodeA becomes Df7_nodeA.txt and
        /// SysconfigA7 becomes SysconfigA77_nodeA.txt. The hostname marker line is written first as
        /// the file's initial content.
        /// </summary>
        private async Task<IManifestEntry> GetEntry7Mode(INetAppConnector connector, string hostname, string command, string entryName, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool isOptional)
        {
            TempFile tmpFile = (TempFile)await MakeManifestEntry<TempFile>(
                                                entryName + "7_" + hostname + ".txt",
                                                $"### GARTATRO SECTION: Hostname: {hostname}\n"
                                         );

            await tmpFile.AddContent($"### GARTATRO SECTION: {entryName}\n");

            var response = await connector.RunCommand(command, progressReport, cancellationToken, isOptional, 30, RemoveResponseHeader);

            // An optional command that yields null leaves a file holding only the two marker
            // lines.
            if (response != null)
            {
                await tmpFile.AddContent(response);
            }

            return tmpFile;
        }


        private async Task<Dictionary<string, string>> GetOptions(INetAppConnector connector, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var allOptions = await connector.RunCommand("options", progressReport, cancellationToken, false, 30, RemoveResponseHeader);
            // Both line-ending characters split, and empty pieces are removed, so CRLF replies do
            // not produce blank lines.
            var lines = allOptions.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var options = new Dictionary<string, string>();
            var parent = "";
            var subparent = "";
            bool hasSub = false;

            foreach (var line in lines)
            {
                if (_info.Is7Mode)
                {
                    // 7-Mode lines are "name value" pairs: the first token is the key, the second
                    // the value, and later tokens are ignored. "cf.hw_assist.enable on" maps to
                    // "on", and a repeated key keeps its last value.
                    var data = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (data.Length >= 2)
                    {
                        options[data[0]] = data[1];
                    }
                }
                else
                {//cluster mode
                    // Cluster mode is read by indentation. An unindented single token sets the
                    // parent; a four-space "key value" line stores parent/key; a four-space single
                    // token opens a subentry whose value is the next seven-space line. This test
                    // comes first because a seven-space line also starts with four spaces.
                    if ((hasSub) && line.StartsWith("       "))//7 spaces
                    {
                        options[parent + "/" + subparent] = line.Trim();
                        // Only one line is taken per subentry; a further seven-space line falls
                        // through to the four-space branch.
                        hasSub = false;
                    }
                    else if (line.StartsWith("    ")) //4 spaces
                    {
                        var data = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (data.Length == 2)
                        {
                            // Example: after the parent line "web", the line "    enabled true"
                            // stores the key "web/enabled" with the value "true".
                            options[parent + "/" + data[0]] = data[1];
                        }
                        else if (data.Length == 1)
                        {
                            // The subentry name is kept until the next seven-space line supplies
                            // its value under parent/subparent.
                            subparent = data[0];
                            hasSub = true;
                        }
                        else
                        {
                            Trace.Debug("unexpected options entry: [" + line + "]");
                        }
                    }
                    else
                    {
                        var data = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (data.Length == 1)
                        {
                            parent = data[0];
                        }
                        else if (data.Length == 0)
                        {
                            // An unindented line without tokens clears the parent, so keys that
                            // follow are stored with a leading slash, such as "/enabled".
                            parent = "";
                        }
                        else
                        {
                            Trace.Debug("info reading options: " + line);
                        }
                    }
                }
            }

            return options;
        }

        /// <summary>
        /// Volume status and the disk listing come first in one combined file, then each table
        /// command in its own file, then the optional LUN listing; every file name carries
        /// instanceId.
        /// </summary>
        private async Task GatherNodeConfiguration7Mode(string instanceId, IManifestConsumer entries, INetAppConnector sshConnection, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            (string command, string entryName, bool optional)[] commandsAndNames =
            {
                ("version", "VersionCli", false),
                ("hostname", "Hostname", false),
                ("cf partner", "CfPartner", false),
                ("sysconfig -a", "SysconfigA7", false),
                ("df", "Df", false),
                ("df -S", "DfS", false),
                ("df -A", "DfA", false),
                ("df -A -S", "DfAS", false),
                ("aggr show_space", "AggrShowSpace", false),
                ("vol status", "VolStatus", false),
                ("options httpd", "WebAccess", false),
            };

            var progress = new StepProgressHandler(progressReport,
                                commandsAndNames.Length /* gathering each commander output */ +
                                2 /* vol status -r, disk show */, Trace);

            // we can't touch node without initialize ApiName
            await Initialize(progress.NextStepProgress("Initialization"), cancellationToken);

            await entries.Add(await GetVolStatusDiskShow7Mode(sshConnection, instanceId, progress.NextStepProgress("VolStatusDiskShow"), cancellationToken), cancellationToken);

            Trace.Info($"Collecting config for {instanceId} instance.");
            foreach ((string command, string entryName, bool optional) in commandsAndNames)
            {
                await entries.Add(await GetEntry7Mode(sshConnection, instanceId, command, entryName, progress.NextStepProgress(entryName), cancellationToken, optional), cancellationToken);
            }
            await entries.Add(await GetEntry7Mode(sshConnection, instanceId, "lun show", "LunShow", progress.NextStepProgress("LunShow"), cancellationToken, true), cancellationToken);

            Trace.Info($"{instanceId} Configuration Collected successfully.");
            progress.Complete();
        }

        /// <summary>
        /// Expects the reply to "system node show -fields node" with empty lines removed: two
        /// header lines, one node per line, then a footer. For ["node", "----", "n1", "n2", "2
        /// entries were displayed."], i runs over 2 and 3, so n1 and n2 each get a VolStatus file;
        /// with fewer than four lines no node is read.
        /// </summary>
        private async Task AddNodesClusterMode(
                                    INetAppConnector connector,
                                    IManifestConsumer entries,
                                    string nodes,
                                    IProgress<IProgressDetails> progressReport,
                                    CancellationToken cancellation)
        {
            var lines = nodes.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            // progress is limited to nodes
            var progress = new StepProgressHandler(progressReport, lines.Length - 3/*There are 3 lines before we find the first node*/, Trace);

            for (int i = 2/*3rd line*/; i < lines.Length - 1/*last line is footer*/; i++)
            {
                var nodeName = lines[i].Trim();
                // Each node's volume status is fetched through the run -node form on the shared
                // cluster connection, as a required command, and saved as VolStatus_<node>.txt.
                await entries.Add(
                                    await MakeManifestEntry<TempFile>($"VolStatus_{nodeName}.txt",
                                        await connector.RunCommand(
                                                $"run -node {nodeName} -command \"vol status\"",
                                                progress.NextStepProgress($"volume status for {nodeName}"),
                                                cancellation,
                                                false, 30, RemoveResponseHeader)),
                                            cancellation);

            }
            progress.Complete();

        }

        #endregion

        #region Performance counters

        /// <summary>
        /// Both branches return one sample built against previousEntry; a null previousEntry marks
        /// the baseline call.
        /// </summary>
        async Task<NetAppPerformanceEntry> GetPerformanceCounters(IEnumerable<NetAppEntity> entities,
                                                                    NetAppPerformanceEntry previousEntry,
                                                                    IProgress<IProgressDetails> progressReport,
                                                                    CancellationToken cancellationToken)
        {
            if (!_info.Is7Mode)
            {
                return await GetPerformanceCMode(entities,
                                            previousEntry,
                                            progressReport,
                                            cancellationToken);
            }
            else
            {//7mode
                return await GetPerformance7Mode(entities,
                                        previousEntry,
                                        progressReport,
                                        cancellationToken);
            }
        }

        /// <summary>
        /// The 7-Mode queries are fixed XML and ignore the entity list, which is only checked for
        /// being empty. Only the primary connection is sampled.
        /// </summary>
        private async Task<NetAppPerformanceEntry> GetPerformance7Mode(IEnumerable<NetAppEntity> entities,
                                                                        NetAppPerformanceEntry previousEntry,
                                                                        IProgress<IProgressDetails> progressReport,
                                                                        CancellationToken cancellationToken)
        {
            if (entities.Count() == 0)
            {
                Trace.Warn("Unexpected no Entities");
            }

            using (var connection = Get7ModeConnector())
            {
                var context = new GatherPerformanceExecutionContext
                {
                    PreviousEntry = previousEntry,
                    ProgressReport = progressReport,
                    Connection = connection,
                    CpuPerformanceRequest = new NodeEntities
                    {
                        Query = "<perf-object-get-instances>\r\n\t\t\t\t\t                 <counters>\r\n                                       <counter>cpu_elapsed_time</counter>\r\n                                       <counter>avg_processor_busy</counter>\r\n                                     </counters>\r\n\t\t\t\t                     <objectname>system</objectname>\r\n\t\t\t\t                   </perf-object-get-instances>"
                    },
                    VolumePerformanceRequest = new VolumeEntities
                    {
                        Queries = new List<string>{"<perf-object-get-instances>\r\n\t\t\t\t             <counters>\r\n\t\t\t\t\t     \t    <counter>instance_name</counter>\r\n\t\t\t\t\t     \t    <counter>node_name</counter>\r\n\t\t\t\t\t     \t    <counter>instance_uuid</counter>\r\n\t\t\t\t\t     \t    <counter>vserver_name</counter>\r\n\t\t\t\t\t     \t    <counter>vserver_uuid</counter>\r\n\t\t\t\t\t     \t    <counter>parent_aggr</counter>\r\n\t\t\t\t\t     \t    <counter>cifs_read_data</counter>\r\n\t\t\t\t\t     \t    <counter>cifs_write_data</counter>\r\n\t\t\t\t\t     \t    <counter>cifs_other_data</counter>\r\n\t\t\t\t\t     \t    <counter>cifs_read_ops</counter>\r\n\t\t\t\t\t     \t    <counter>cifs_write_ops</counter>\r\n\t\t\t\t\t     \t    <counter>cifs_other_ops</counter>\r\n\t\t\t\t\t     \t    <counter>cifs_read_latency</counter>\r\n\t\t\t\t\t     \t    <counter>cifs_write_latency</counter>\r\n\t\t\t\t\t     \t    <counter>cifs_other_latency</counter>\r\n\t\t\t\t\t     \t    <counter>nfs_read_data</counter>\r\n\t\t\t\t\t     \t    <counter>nfs_write_data</counter>\r\n\t\t\t\t\t     \t    <counter>nfs_other_data</counter>\r\n\t\t\t\t\t     \t    <counter>nfs_read_ops</counter>\r\n\t\t\t\t\t     \t    <counter>nfs_write_ops</counter>\r\n\t\t\t\t\t     \t    <counter>nfs_other_ops</counter>\r\n\t\t\t\t\t     \t    <counter>nfs_read_latency</counter>\r\n\t\t\t\t\t     \t    <counter>nfs_write_latency</counter>\r\n\t\t\t\t\t     \t    <counter>nfs_other_latency</counter>\r\n\t\t\t\t\t     \t    <counter>san_read_data</counter>\r\n\t\t\t\t\t     \t    <counter>san_write_data</counter>\r\n\t\t\t\t\t     \t    <counter>san_other_data</counter>\r\n\t\t\t\t\t     \t    <counter>san_read_ops</counter>\r\n\t\t\t\t\t     \t    <counter>san_write_ops</counter>\r\n\t\t\t\t\t     \t    <counter>san_other_ops</counter>\r\n\t\t\t\t\t     \t    <counter>san_read_latency</counter>\r\n\t\t\t\t\t     \t    <counter>san_write_latency</counter>\r\n\t\t\t\t\t     \t    <counter>san_other_latency</counter>\r\n\t\t\t\t\t     \t    <counter>read_data</counter>\r\n\t\t\t\t\t     \t    <counter>write_data</counter>\r\n\t\t\t\t\t     \t    <counter>read_ops</counter>\r\n\t\t\t\t\t     \t    <counter>write_ops</counter>\r\n\t\t\t\t\t     \t    <counter>other_ops</counter>\r\n\t\t\t\t\t     \t    <counter>read_latency</counter>\r\n\t\t\t\t\t     \t    <counter>write_latency</counter>\r\n\t\t\t\t\t     \t    <counter>other_latency</counter>\r\n\t\t\t\t             </counters>\r\n\t\t\t\t             <objectname>volume</objectname>\r\n\t\t\t\t           </perf-object-get-instances>" }
                    },
                    CancellationToken = cancellationToken
                };

                // The connection stays open until both queries have completed, because the using
                // block wraps the awaited gathering.
                return await ExecutePerformanceGathering(context);
            }
        }

        /// <summary>
        /// Example: a FrequencyInSeconds of 60 gives SampleInterval 00:01:00. CollectionStart
        /// precedes configuration gathering and PerfStart precedes the baseline, and the entity
        /// list is written alongside them.
        /// </summary>
        private Task<IManifestEntry> FlushPerformanceConfig(
                                                                IEnumerable<NetAppEntity> entities,
                                                                NetAppGatherOptions options,
                                                                DateTime collectionStart,
                                                                DateTime performanceStart)
        {
            var perfConfig = new
            {
                SampleInterval = new TimeSpan(0, 0, (int)options.FrequencyInSeconds),
                CollectionStart = collectionStart,
                PerfStart = performanceStart,
                Objects = entities
            };
            return MakeManifestEntry<TempFile>(
                                            $"perfConfig.json",
                                            JObject.FromObject(perfConfig));
        }

        private async Task FlushPerformanceEntries(IManifestConsumer entries, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var progress = new StepProgressHandler(progressReport, 1, "Flushing Performance", Trace);

            if (_pendingPerformanceEntries != null && _pendingPerformanceEntries.Count > 0)
            {
                // The list is detached before serializing, so the next AddPerformanceEntry starts
                // a fresh one. With nothing pending, no file is written and the counter stays
                // unchanged.
                var performanceToFlush = _pendingPerformanceEntries;
                _pendingPerformanceEntries = null;
                JObject perf = new JObject();
                // The output shape is {"T":[sample, ...]}, holding the samples in the order they
                // were added.
                perf["T"] = JArray.FromObject(performanceToFlush);

                await entries.Add(await MakeManifestEntry<TempFile>($"perf{++_perfEntryCounter}.json", perf), cancellationToken);
            }

            progress.Complete();
        }

        /// <summary>
        /// Example: 25 samples produce perf1.json and perf2.json with ten each during the loop, and
        /// perf3.json with five from the final flush.
        /// </summary>
        private async Task AddPerformanceEntry(IManifestConsumer entries, NetAppPerformanceEntry perf,
                                    IProgress<IProgressDetails> progressReport,
                                    CancellationToken cancellationToken)
        {
            // A null sample is dropped without being buffered or counted.
            if (perf == null)
            {
                return;
            }
            if (_pendingPerformanceEntries == null)
            {
                _pendingPerformanceEntries = new List<NetAppPerformanceEntry>();
            }

            var progress = new StepProgressHandler(progressReport, 1, Trace);

            _pendingPerformanceEntries.Add(perf);

            if (_pendingPerformanceEntries.Count >= MaxPerfRecordsPerFile)
            {
                await FlushPerformanceEntries(entries, progress.NextStepProgress(), cancellationToken);
            }
            progress.Complete();
        }



        /// <summary>
        /// Unlike 7-Mode, cluster mode builds both its CPU and volume queries from the entity list.
        /// </summary>
        private async Task<NetAppPerformanceEntry> GetPerformanceCMode(IEnumerable<NetAppEntity> entities,
                                                                        NetAppPerformanceEntry previousEntry,
                                                                        IProgress<IProgressDetails> progressReport,
                                                                        CancellationToken cancellationToken)
        {
            using (var connection = GetCModeConnector())
            {
                var (cpuPerformanceRequest, volumePerformanceRequest) = NetAppClusterModeQueryBuilder.GetQueries(entities);
                var context = new GatherPerformanceExecutionContext
                {
                    PreviousEntry = previousEntry,
                    ProgressReport = progressReport,
                    Connection = connection,
                    CpuPerformanceRequest = cpuPerformanceRequest,
                    VolumePerformanceRequest = volumePerformanceRequest,
                    CancellationToken = cancellationToken
                };
                return await ExecutePerformanceGathering(context);
            }
        }


        /// <summary>
        /// The CPU query runs only when it is non-empty; each non-empty volume query runs in turn,
        /// and its results element is kept in query order. All requests are required, so an API
        /// failure throws and no sample is produced.
        /// </summary>
        private async Task<NetAppPerformanceEntry> ExecutePerformanceGathering(GatherPerformanceExecutionContext context)
        {
            var progress = new StepProgressHandler(context.ProgressReport, 3/* reading Cpu, reading volumes parsing reply */, Trace);
            try
            {
                XElement cpuPerformance = null;

                if (!string.IsNullOrEmpty(context.CpuPerformanceRequest.Query))
                {
                    cpuPerformance = await XmlRequest(context.Connection,
                                                    XElement.Parse(context.CpuPerformanceRequest.Query),
                                                    progress.NextStepProgress("Getting CPU performance"),
                                                    context.CancellationToken, false);
                }
                var listOfVolumePerformance = new List<XElement>();
                foreach (var query in context.VolumePerformanceRequest.Queries)
                {
                    if (!string.IsNullOrEmpty(query))
                    {
                        listOfVolumePerformance.Add(
                                        await XmlRequest(context.Connection,
                                                        XElement.Parse(query),
                                                        progress.NextStepProgress("Getting Volumes performance"),
                                                        context.CancellationToken, false));
                    }
                }
                progress.NextStep("Parsing reply...");

                // The new entry receives the previous entry along with the raw CPU and volume
                // replies.
                return new NetAppPerformanceEntry(context.PreviousEntry, cpuPerformance, listOfVolumePerformance);
            }
            finally
            {
                progress.Complete("Performance collected.");
            }
        }

        #endregion


        #region netapp api/webservice 

        async Task<XElement> XmlRequest(INetAppConnector connector, XElement xmlPayload,
                                   IProgress<IProgressDetails> progressReport,
                                   CancellationToken cancellationToken, bool optional)
        {
            // Wraps the payload in a netapp root element whose version attribute depends on the
            // mode.
            var netAppXmlPayload = new XElement("netapp", new XAttribute("version", GetApiVersion()), xmlPayload);
            var root = await connector.PostXmlRequest(netAppXmlPayload, progressReport, cancellationToken, optional);

            if (root.Name.LocalName != "netapp")
            {
                throw new InvalidOperationException($"Unexpected root tag {root.Name}");
            }

            // Looks up results in the root's default namespace, so namespaced replies still match.
            var reply = root.Element(root.GetDefaultNamespace() + "results");
            // A missing results element or status attribute counts as success; with no results
            // element the method returns null even for a required call.
            var failed = reply?.Attribute("status")?.Value == "failed";
            if (failed)
            {
                var reason = reply.Attribute("reason")?.Value;
                var error = "API failed: " + reason;
                // Optional calls log a warning and return null, which callers such as the entity
                // readers check for.
                if (optional)
                {
                    Trace.Warn(error);
                    return null;
                }

                Trace.Error(error);
                throw new InvalidOperationException(error);
            }

            return reply;
        }

        /// <summary>
        /// Chooses the version attribute by the mode parsed at initialization.
        /// </summary>
        private string GetApiVersion()
        {
            if (_info.Is7Mode)
            {
                return "1.15";
            }
            else
            {
                return "1.21";
            }
        }

        /// <summary>
        /// Example: "volume-list-info" with &lt;verbose&gt;1&lt;/verbose&gt; in 7-Mode sends
        /// &lt;netapp
        /// version="1.15"&gt;&lt;volume-list-info&gt;&lt;verbose&gt;1&lt;/verbose&gt;&lt;/volume-list-info&gt;&lt;/netapp&gt;.
        /// </summary>
        Task<XElement> XmlRequest(INetAppConnector connector, string apiName, XElement apiParameters,
                                    IProgress<IProgressDetails> progressReport,
                                    CancellationToken cancellationToken, bool optional)
        {
            return XmlRequest(connector, new XElement(apiName, apiParameters), progressReport, cancellationToken, optional);
        }

        #endregion



        /// <summary>
        /// A fresh connector targets PartnerHost with the primary's port, credentials and timeouts
        /// copied, and PartnerHostName becomes its instance id. UseHttp is copied after GetHostInfo
        /// has set it from the mode.
        /// </summary>
        INetAppConnector Get7ModePartnerConnector()
        {
            if (_netApp == null || _netApp is NetApp7ModeConnector)
            {
                return new NetApp7ModeConnector(
                                            _info.PartnerHostName,
                                            Trace,
                                            new NetAppConfig
                                            {
                                                Host = _info.PartnerHost,
                                                Port = _config.Port,
                                                User = _config.User,
                                                Password = _config.Password,
                                                UseHttp = _config.UseHttp,
                                                IgnoreServerCertificateErrors = _config.IgnoreServerCertificateErrors,
                                                RequestTimeoutSeconds = _config.RequestTimeoutSeconds
                                            });
            }
            // An injected connector that is not a 7-Mode connector is reused for the partner as
            // well.
            return _netApp; //use the same connector in the case of simulator
        }

        // Actually this method fetches NetApp inventory asset.
        // This is required for performance transformation, we need to know the mapping.
        private async Task<IEnumerable<NetAppEntity>> GetNetAppEntities(IProgress<IProgressDetails> progressReport,
                                                                            CancellationToken cancellationToken
                                                                        )
        {
            var progress = new StepProgressHandler(progressReport, 3, Trace);
            try
            {
                if (_info.Is7Mode)
                {
                    // Entities from both 7-Mode nodes go into one shared list, primary first.
                    var entities = new List<NetAppEntity>();
                    using (var connector = Get7ModeConnector())
                    {
                        await GetNetAppEntities7Mode(connector, _info.HostName, entities, progress.NextStepProgress(), cancellationToken);
                    }

                    if (_info.Is7ModeInHa && !string.IsNullOrWhiteSpace(_info.PartnerHost))
                    {
                        using (var connector = Get7ModePartnerConnector())
                        {
                            await GetNetAppEntities7Mode(connector,
                                                        connector.InstanceId, /* instance id is PartnerHostName*/
                                                        entities, progress.NextStepProgress(),
                                                        cancellationToken);
                        }
                    }

                    return entities;
                }

                using (var connector = GetCModeConnector())
                {
                    return await GetNetAppEntitiesCMode(connector, progress.NextStepProgress(), cancellationToken);
                }
            }
            finally
            {
                progress.Complete();
            }
        }


        private async Task GetNetAppEntities7Mode(INetAppConnector connector,
                                                            string node,
                                                            List<NetAppEntity> entities,
                                                            IProgress<IProgressDetails> progressReport,
                                                            CancellationToken cancellationToken
                                                        )
        {
            // An optional request. On failure the method returns before adding anything, so this
            // node contributes not even its node entity.
            var root = await XmlRequest(connector, "volume-list-info", new XElement("verbose", 1), progressReport, cancellationToken, true);
            if (root == null)
            {
                Trace.Warn("Wasn't able to get volumes from Webservice. Check log file for details");
                return;
            }
            Trace.Debug($"volume-list-info Respose: {root}");
            var ns = root.GetDefaultNamespace();
            var volumes = root.Element(ns + "volumes");
            var aggregates = new Dictionary<string, string>();
            var countAggregates = 0;
            // The node entity uses the node name both as its identifier and as its name.
            entities.Add(new NetAppEntity(node, node, "node", null, null, false));
            if (volumes != null)
            {
                foreach (var volume in volumes.Elements(ns + "volume-info"))
                {
                    var name = volume.Element(ns + "name")?.Value;
                    // The instance-uuid element is preferred, with uuid as the fallback.
                    var uuid = volume.Element(ns + "instance-uuid")?.Value ?? volume.Element(ns + "uuid")?.Value; //"uuid" is bug in some cDot version.
                    var aggregateName = volume.Element(ns + "containing-aggregate")?.Value;
                    if ((aggregateName != null) && (!aggregates.ContainsKey(aggregateName)))
                    {
                        // Ids are numbered per call in first-seen order: volumes on a0, a0, a1
                        // give aggruid_01 for a0 and aggruid_02 for a1. Each aggregate is added
                        // once, just before its first volume.
                        aggregates.Add(aggregateName, $"aggruid_0{++countAggregates}");
                        entities.Add(new NetAppEntity(aggregates[aggregateName], aggregateName, "aggregate", null, node, false));
                    }
                    // Each volume passes its aggregate's synthetic id and always false for the
                    // last argument.
                    entities.Add(new NetAppEntity(uuid, name, "volume", null, aggregateName != null ? aggregates[aggregateName] : null, false/* this method not return volume style*/));
                }
            }
        }

        private async Task<IEnumerable<NetAppEntity>> GetNetAppEntitiesCMode(INetAppConnector connector,
                                                                                IProgress<IProgressDetails> progressReport,
                                                                                CancellationToken cancellationToken
                                                                            )
        {
            // Fetched in one request capped at 65535 records. An optional call, so a failure
            // returns null instead of a list.
            var root = await XmlRequest(connector, "volume-get-iter", new XElement("max-records", 65535), progressReport, cancellationToken, true);
            if (root == null)
            {
                Trace.Warn("Wasn't able to get volumes from Webservice. Check log file for details");
                return null;
            }
            Trace.Debug($"volume-get-iter Respose: {root}");
            var ns = root.GetDefaultNamespace();
            var result = new List<NetAppEntity>();
            // Aggregates are deduplicated by uuid, not by name.
            var aggregates = new SortedSet<string>();
            var nodes = new Dictionary<string, string>();
            uint countNode = 0;
            var volumes = root.Element(ns + "attributes-list");
            var volumeItems = volumes?.Elements(ns + "volume-attributes");
            if (volumeItems != null)
            {
                foreach (var volume in volumeItems)
                {
                    var volumeIdAttributes = volume.Element(ns + "volume-id-attributes");
                    var name = volumeIdAttributes?.Element(ns + "name")?.Value;
                    var style = volumeIdAttributes?.Element(ns + "style")?.Value;
                    var nodeName = volumeIdAttributes?.Element(ns + "node")?.Value ?? string.Empty;
                    var uuid = volumeIdAttributes?.Element(ns + "instance-uuid")?.Value ?? volumeIdAttributes?.Element(ns + "uuid")?.Value; //"uuid" is bug in some cDot version.
                    var containingAggregateName = volumeIdAttributes?.Element(ns + "containing-aggregate-name")?.Value;
                    var containingAggregateUuid = volumeIdAttributes?.Element(ns + "containing-aggregate-uuid")?.Value;
                    // Nodes are added only when a new aggregate appears and get ids node1, node2
                    // in first-seen order. Volumes v1 (nodeA, u1), v2 (nodeA, u2) and v3 (nodeB,
                    // u3) yield node1, u1, v1, u2, v2, node2, u3, v3.
                    if ((containingAggregateUuid != null) && (containingAggregateUuid != string.Empty) && (!aggregates.Contains(containingAggregateUuid))) //aggregate not yet in the list
                    {
                        aggregates.Add(containingAggregateUuid);
                        if (!nodes.ContainsKey(nodeName))
                        {
                            nodes.Add(nodeName, $"node{++countNode}");
                            result.Add(new NetAppEntity(nodes[nodeName], nodeName, "node", null, null, false));
                        }
                        result.Add(new NetAppEntity(containingAggregateUuid, containingAggregateName, "aggregate", null, nodes[nodeName], false));
                    }

                    // volume is root, if: volume-state-attributes/is-node-root = true (Undocumented, but this is the best way to test this attribute.
                    var isRootVolume = volume.Element(ns + "volume-state-attributes")?.Element(ns + "is-node-root")?.Value == "true";
                    // Each volume points to its aggregate uuid; the root flag is true only when
                    // is-node-root reads exactly "true".
                    result.Add(new NetAppEntity(uuid, name, "volume", style, containingAggregateUuid, isRootVolume));
                }
            }
            return result;
        }

        private string RemoveResponseHeader(string sshResponse)
        {
            if (string.IsNullOrEmpty(_responseHeader))
            {
                return sshResponse;
            }

            // Counts newline-terminated header lines. The header "Welcome\nLast login\n" splits
            // into three pieces, so two lines are skipped; a header without a newline skips none.
            var headerLineCount = _responseHeader.Split('\n').Length - 1;
            var lines = sshResponse.Split('\n').Skip(headerLineCount).ToArray();
            return string.Join("\n", lines);
        }
    }
}
