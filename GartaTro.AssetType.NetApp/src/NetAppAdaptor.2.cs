/*
 * Collects configuration and performance data from a NetApp storage system and hands it to a
 * manifest consumer as text and JSON entries. InitializationCallback must run first: GetHostInfo
 * probes the system over a 7-Mode connector, fills the shared _info (host name, version, mode, HA
 * partner) and records the response header that RemoveResponseHeader later strips. GatherAsync
 * raises the sampling frequency to at least 20 seconds and runs GatherPerformanceAsync. That
 * method gathers CLI configuration for the detected mode, builds node, aggregate and volume
 * entities from the XML API, takes a baseline counter sample, then samples on a fixed period until
 * the duration ends or is cancelled. Samples are buffered and written ten per perfN.json file,
 * followed by perfConfig.json describing the period and entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using GartaTro.AssetType.NetApp.Config;
using GartaTro.AssetType.NetApp.Helper;
using GartaTro.AssetType.NetApp.ClusterMode;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.NetApp
{
    /// <summary>
    /// Registers the adaptor with two gather types: "config" takes no options class, while
    /// "configAndPerformance" takes NetAppGatherOptions, which supplies the duration and frequency
    /// used by the performance loop.
    /// </summary>
    [AdaptorConfig("NETAPP", "NetApp", "NetApp Asset collector", flags: AdaptorFlag.None,
                   assetTypeConfig: @"{'ConfigClass':'GartaTro.AssetType.NetApp.Config.NetAppConfig, GartaTro.AssetType.NetApp, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass':null},
                        {'GatherType':'configAndPerformance', 'OptionsClass':'GartaTro.AssetType.NetApp.Config.NetAppGatherOptions, GartaTro.AssetType.NetApp, Version=1.0.0.0'}
                       ]
                      }")]
    public class NetAppAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Shared connection settings. GetHostInfo later overwrites UseHttp on this same object, so
        /// connectors built after initialization see the detected mode.
        /// </summary>
        private readonly NetAppConfig _config;
        /// <summary>
        /// Filled in two stages: host, port and user in the constructor, the rest by GetHostInfo.
        /// Every gather path branches on its Is7Mode, HostName, PartnerHost and Is7ModeInHa, so it
        /// must be populated before gathering.
        /// </summary>
        private NetAppInformation _info;
        /// <summary>
        /// Poll interval of the wait loop in GatherPerformanceAsync; each 5-second tick advances
        /// one progress step while the next sample is pending.
        /// </summary>
        private TimeSpan _waitingReportEvery = new TimeSpan(hours: 0, minutes: 0, seconds: 5);

        /// <summary>
        /// Appended to "Instance" to form the adaptor's TargetFolder, giving "InstanceNext".
        /// </summary>
        const string CollectionInstanceIdSufix = "Next";
        /// <summary>
        /// Number of buffered samples that triggers a write; with 25 samples the files are
        /// perf1.json (10), perf2.json (10) and perf3.json (5, written by the final flush).
        /// </summary>
        private const uint MaxPerfRecordsPerFile = 10;
        /// <summary>
        /// Created lazily by AddPerformanceEntry and reset to null by FlushPerformanceEntries once
        /// its contents are handed off.
        /// </summary>
        private List<NetAppPerformanceEntry> _pendingPerformanceEntries;
        /// <summary>
        /// Numbers the perf files; it is pre-incremented, so the first file is perf1.json.
        /// </summary>
        private uint _perfEntryCounter;

        /// <summary>
        /// Whatever the connector returned for a blank command during initialization;
        /// RemoveResponseHeader drops that many lines from later command output.
        /// </summary>
        private string _responseHeader;

        public NetAppAdaptor(IAssetType assetType, NetAppConfig config) : base(assetType)
        {
            // Rejects a null config up front, because every connector and _info value is built
            // from it.
            Enforce.NotNull(config, nameof(config));

            _config = config;

            _info = new NetAppInformation
            {
                Host = _config.Host,
                Port = _config.Port,
                User = _config.User,
            };

            // Produces "InstanceNext" from the suffix constant.
            TargetFolder = $@"Instance{CollectionInstanceIdSufix}";
            Trace.Debug("New instance of NetAppAdaptor created.");
        }

        /// <summary>
        /// Only set by the three-argument constructor; when present it is returned by both
        /// connector factories instead of building a new connector.
        /// </summary>
        private INetAppConnector _netApp;

        /// <summary>
        /// Returns the injected connector when there is one, otherwise a new Cluster Mode
        /// connector. Before GetHostInfo has set HostName, the connector is labelled "primary".
        /// </summary>
        public INetAppConnector GetCModeConnector()
        {
            var conn = _netApp ?? new NetAppCModeConnector(_info.HostName ?? "primary", Trace, _config);
            return conn;
        }

        /// <summary>
        /// Same fallback as GetCModeConnector but builds a 7-Mode connector; initialization always
        /// uses this one because the mode is not yet known.
        /// </summary>
        public INetAppConnector Get7ModeConnector()
        {
            return _netApp ?? new NetApp7ModeConnector(_info.HostName ?? "primary", trace: Trace, config: _config);
        }

        /// <summary>
        /// Chains to the main constructor so config validation and _info setup still happen, then
        /// stores a connector that replaces the ones the factory methods would create.
        /// </summary>
        public NetAppAdaptor(IAssetType assetType, NetAppConfig config, INetAppConnector netAppConnector) : this(assetType, config)
        {
            _netApp = netAppConnector;
        }

        /// <summary>
        /// Builds a new query builder on each access, using the current _config and trace.
        /// </summary>
        private INetAppClusterModeQueryBuilder NetAppClusterModeQueryBuilder =>
            new NetAppClusterModeQueryBuilder(config: _config, trace: this.Trace);

        /// <summary>
        /// Entry point that must precede gathering. It opens a 7-Mode connector, runs GetHostInfo
        /// to fill _info, disposes the connector and returns _info serialized as JSON.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            Trace.Debug("Initializing NetApp Adaptor...");
            // Two steps: creating the connection and GetHostInfo's nested progress.
            var progress = new StepProgressHandler(progressReport, 2, Trace);

            progress.NextStep("Creating connection...");

            using (var connector = Get7ModeConnector())
            {
                await GetHostInfo(connector, progress.NextStepProgress("Get Host Info"), cancellationToken);
            }

            Trace.Debug("NetApp Adaptor is initialized.");

            progress.Complete();
            return JObject.FromObject(_info);
        }

        /// <summary>
        /// Runs the probing commands in a fixed order. The header probe comes first so later calls
        /// can be given RemoveResponseHeader, and version parsing sets Is7Mode before GetOptions,
        /// whose parsing depends on it.
        /// </summary>
        private async Task GetHostInfo(
            INetAppConnector connector,
            IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken)
        {

            var progress = new StepProgressHandler(progressReport, 6, Trace);

            // Sent as optional and without the header-stripping callback, since this raw reply is
            // itself the header to strip later.
            _responseHeader =
                await connector.RunCommand(" ", progress.NextStepProgress("Testing for response header"), cancellationToken, optional: true);

            _info.HostName = (await connector.RunCommand("hostname", progress.NextStepProgress("Getting HostName"), cancellationToken, response: RemoveResponseHeader)).Trim();
            _info.Version = (await connector.RunCommand("version", progress.NextStepProgress("Getting version"), cancellationToken, response: RemoveResponseHeader)).Trim();

            // Captures major, minor, release and a trailing token after a space. For a version
            // text containing " 8.1.4P1 7-Mode" the groups are "8", "1", "4P1" and "7-Mode"; the
            // \.* allows the dot before the release to be absent.
            var regEx = new System.Text.RegularExpressions.Regex(" ([0-9]+)\\.([0-9]+)\\.*([0-9A-Z]*) *([a-zA-Z0-9\\-]*)");

            var m = regEx.Match(_info.Version);
            // If the text has no match, the groups are empty and int.Parse on the next line
            // throws, so initialization fails.
            _info.NetAppVersion = m.Value.Trim();
            _info.VersionMajor = int.Parse(m.Groups[1].Value);
            _info.VersionMinor = int.Parse(m.Groups[2].Value);
            _info.VersionRel = m.Groups[3].Value;
            // Major versions below 8 are always 7-Mode; from 8 on, 7-Mode is recognised only by
            // the literal trailing token "7-Mode". For " 9.3 ..." the result is Cluster Mode.
            _info.Is7Mode = _info.VersionMajor < 8 || (m.Groups[4].Value == "7-Mode");
            _info.NetAppMode = _info.Is7Mode ? "7-Mode" : "Cluster Mode";

            // Is7Mode is already set here, which GetOptions needs to choose between the flat and
            // the nested parser.
            var arrayOptions = await GetOptions(connector, progress.NextStepProgress("Getting array options"), cancellationToken);

            // HA partner details are only looked up for 7-Mode; the option keys below come from
            // the flat 7-Mode option listing.
            if (_info.Is7Mode)
            {
                _info.IsUsingHttpForPerformance = true;
                _info.PartnerHostName = (await connector.RunCommand("cf partner", progress.NextStepProgress("Getting Partner Host Name"), cancellationToken, response: RemoveResponseHeader)).Trim();
                if (arrayOptions.TryGetValue("cf.hw_assist.partner.address", out var partnerHost))
                {
                    _info.PartnerHost = partnerHost;
                }
                else
                {
                    Trace.Warn("Partner host is not available");
                }

                if (arrayOptions.TryGetValue("cf.hw_assist.enable", out var enabled))
                {
                    // Only the exact value "on" counts as HA; any other value, or a missing key,
                    // leaves Is7ModeInHa unset by this code.
                    _info.Is7ModeInHa = enabled == "on";
                }
                else
                {
                    Trace.Warn("Not in HA mode");
                }
            }
            else
            {
                // Consumes the step the partner lookup would have used, keeping the step count the
                // same for both modes.
                progress.NextStep();
            }

            // Switches the shared config to HTTP for 7-Mode. Get7ModePartnerConnector copies this
            // flag, so partner connectors must be created after this point.
            _config.UseHttp = _info.Is7Mode;

            progress.Complete();
        }

        /// <summary>
        /// Runs a gather with freshly constructed default options.
        /// </summary>
        public override Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress,
                         CancellationToken cancellationToken)
        {
            return GatherAsync(new NetAppGatherOptions(), consumer, progress, cancellationToken);
        }


        /// <summary>
        /// Validates arguments and enforces a 20-second minimum frequency before starting; for
        /// example, a requested 5 seconds becomes 20. The options object is modified in place.
        /// </summary>
        public Task GatherAsync(NetAppGatherOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progress,
                                 CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));
            Enforce.NotNull(options, nameof(options));

            if (options.FrequencyInSeconds < 20)
                options.FrequencyInSeconds = 20;

            return GatherPerformanceAsync(options, consumer, progress, cancellationToken);
        }

        /// <summary>
        /// Order matters: configuration first, then entities, then a baseline sample, then the
        /// timed loop. Each sample is given the previous one, and only loop samples (not the
        /// baseline) are buffered for output.
        /// </summary>
        private async Task GatherPerformanceAsync(NetAppGatherOptions options, IManifestConsumer consumer,
                                                   IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Integer division gives the number of expected samples; 300 s at 20 s gives 15, so
            // the handler gets 19 steps (config, entities, baseline, flush plus 15 loop steps).
            var iterations = options.DurationInSeconds / options.FrequencyInSeconds;
            var progress = new StepProgressHandler(progressReport, (int)iterations + 4, Trace);

            Trace.Info("Config Gathering phase");

            var collectionStarTime = DateTime.UtcNow;
            await GatherConfigurationAsync(consumer, progress.NextStepProgress(), cancellationToken);

            var entities = await GetNetAppEntities(progress.NextStepProgress("Getting Entities"), cancellationToken);
            var performanceStart = DateTime.UtcNow;
            // Accepts an array as is, copies other sequences, and turns the null that
            // GetNetAppEntitiesCMode returns on API failure into an empty array.
            var netAppEntities = entities as NetAppEntity[] ?? entities?.ToArray() ?? Array.Empty<NetAppEntity>();
            var previousPerf = await GetPerformanceCounters(netAppEntities, null, progress.NextStepProgress("Perf Baseline"), cancellationToken);
            // The duration is measured from the end of the baseline sample, not from the start of
            // configuration gathering.
            var lastCollection = DateTime.UtcNow;

            try
            {
                var timelimit = lastCollection.AddSeconds(options.DurationInSeconds);
                Trace.Info("Performance Gathering phase");

                // Steps per sample: the waiting ticks plus gathering, saving and completion. With
                // the 20-second minimum and 5-second ticks this is 3 + 4 = 7.
                var expectedStepsDuringPerformance = 3 + (options.FrequencyInSeconds / _waitingReportEvery.Seconds);
                // With a duration of 0 the limit equals lastCollection, so no samples are taken
                // beyond the baseline.
                while (lastCollection < timelimit)
                {
                    var performanceProgress =
                        new StepProgressHandler(progress.NextStepProgress(), (int)expectedStepsDuringPerformance, Trace);

                    // Each sample is scheduled one period after the previous one finished, so
                    // collection time adds to the spacing. The fixed 5-second delay can overshoot
                    // the schedule by up to one tick.
                    var scheduled = lastCollection.AddSeconds(options.FrequencyInSeconds);

                    Trace.Info($"Next Performance gathering in {(scheduled - DateTime.UtcNow).Seconds} seconds");
                    while (DateTime.UtcNow < scheduled)
                    {
                        performanceProgress.NextStep("waiting...");
                        // Cancellation here throws OperationCanceledException, which ends the loop
                        // through the catch below instead of failing the gather.
                        await Task.Delay(_waitingReportEvery, cancellationToken);
                    }

                    Trace.Info("Gathering Performance counters...");
                    // Passes the previous sample so the new entry is built relative to it; the
                    // result then becomes previousPerf for the next round.
                    var perf = await GetPerformanceCounters(netAppEntities, previousPerf, performanceProgress.NextStepProgress("Gathering Performance"), cancellationToken);
                    lastCollection = DateTime.UtcNow;

                    await AddPerformanceEntry(consumer, perf, performanceProgress.NextStepProgress("Saving perf record"), cancellationToken);
                    previousPerf = perf;

                    performanceProgress.Complete();
                }

            }
            catch (OperationCanceledException)
            {
                Trace.Info($"Operation was cancelled. We have enough data to send");
            }

            // Called without the cancellation token, so the final write uses the default token and
            // still runs after a cancelled loop.
            await FlushPerformanceEntries(consumer, progress.NextStepProgress("Flush performance entries"));

            // perfConfig.json is only written when a duration was requested.
            if (options.DurationInSeconds > 0)
            {
                progress.NextStepProgress("Saving perf config");
                await consumer.Add(await FlushPerformanceConfig(netAppEntities, options, collectionStarTime, performanceStart));
            }

            progress.Complete();
        }

        /// <summary>
        /// Routes to the Cluster Mode or 7-Mode configuration gatherer using the mode detected at
        /// initialization.
        /// </summary>
        private Task GatherConfigurationAsync(
            IManifestConsumer entries, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            if (!_info.Is7Mode)
                return GatherConfigurationCModeAsync(entries, progressReport, cancellationToken);
            return GatherConfiguration7ModeAsync(entries, progressReport, cancellationToken);
        }

        /// <summary>
        /// Writes version and hostname entries, prepares the CLI session, records per-node volume
        /// status, then saves each listed command's output as "&lt;Name&gt;.txt", plus
        /// ClusterImageShow and LunShow as optional commands.
        /// </summary>
        private async Task GatherConfigurationCModeAsync(
            IManifestConsumer entries, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Each row pairs a CLI command with the entry name used for its output file.
            string[,] commandsAndNames = new string[,]
            {
                { "version", "VersionCli" },
                { "system node show", "SystemNodeShow" },
                { "df", "Df" },
                { "df -S", "DfS" },
                { "df -A", "DfA" },
                { "df -A -S", "DfAS" },
                { "volume show", "VolumeShow" },
                { "disk show", "DiskShow" },
                { "node external-cache show", "NodeExternalCacheShow" },
                {"system feature-usage show-summary", "SystemFeatureUsageShowSummary" },
                {"system services web show", "WebAccess" },
            };
            // Length of a two-dimensional array counts every cell, so halving it gives the row
            // count: 22 cells make 11 commands.
            int commandCount = commandsAndNames.Length / 2;

            // Five fixed steps (initialization, the three session and node commands, node status)
            // plus one per listed command.
            var progress = new StepProgressHandler(progressReport, 5 + commandCount, Trace);
            await Initialize(progress.NextStepProgress("Initialization"), cancellationToken);

            await entries.Add(await VersionEntry(), cancellationToken);
            await entries.Add(await HostnameEntry(), cancellationToken);

            using (var connection = GetCModeConnector())
            {
                // Both session settings are issued on the same connection before any listing
                // command, and their outputs are discarded.
                await connection.RunCommand(
                    command: "set -confirmations off",
                    progressReport: progress.NextStepProgress("get nodes"),
                    cancellationToken: cancellationToken);

                await connection.RunCommand(
                    command: "set -rows 0",
                    progressReport: progress.NextStepProgress("get nodes"),
                    cancellationToken: cancellationToken);

                // The node list is parsed by AddNodesClusterMode, which relies on its header and
                // trailer line positions.
                var nodes = await connection.RunCommand(
                    command: "system node show -fields node",
                    progressReport: progress.NextStepProgress("get nodes"),
                    cancellationToken: cancellationToken, response: RemoveResponseHeader);

                // Get configurations for each node
                await AddNodesClusterMode(connection, entries, nodes, progress.NextStepProgress("Add Nodes"), cancellationToken);

                for (int i = 0; i < commandCount; ++i)
                {
                    var outputEntry = await connection.RunCommand(
                        command: commandsAndNames[i, 0],
                        progressReport: progress.NextStepProgress("getting " + commandsAndNames[i, 1]),
                        cancellationToken, response: RemoveResponseHeader);

                    // Each output goes into its own temporary file named after the row's entry
                    // name, for example "DfA.txt".
                    await entries.Add(await MakeManifestEntry<TempFile>(
                                                            commandsAndNames[i, 1] + ".txt", outputEntry), cancellationToken);
                }


                // Cluster Image Show doesn't return anything in the console and the log it looks like if it weren't reachable
                var clusterImageInfo = await connection.RunCommand("cluster image show", progress.NextStepProgress("getting ClusterImageShow"), cancellationToken, true, response: RemoveResponseHeader);
                await entries.Add(await MakeManifestEntry<TempFile>("ClusterImageShow.txt", clusterImageInfo), cancellationToken);

                // Also optional, for the same reason as cluster image show.
                var lunShow = await connection.RunCommand("lun show", progress.NextStepProgress("getting lun show"), cancellationToken, true, response: RemoveResponseHeader);
                await entries.Add(await MakeManifestEntry<TempFile>("LunShow.txt", lunShow), cancellationToken);


            }
            Trace.Info("Configuration Collected successfully.");

            progress.Complete();
        }

        /// <summary>
        /// Gathers the primary node over a 7-Mode connector and, when HA is on and a partner
        /// address is known, repeats the same gathering on the partner. Each connector is disposed
        /// in a finally block even if gathering throws.
        /// </summary>
        private async Task GatherConfiguration7ModeAsync(
            IManifestConsumer entries, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var progress = new StepProgressHandler(progressReport, steps: 3, Trace);
            await Initialize(progress.NextStepProgress("Initialization"), cancellationToken);

            await entries.Add(await VersionEntry(), cancellationToken);

            var hostnameEntry = await HostnameEntry();
            // Clears the target folder of the hostname entry only; the version entry keeps
            // whatever folder MakeManifestEntry assigns.
            hostnameEntry.TargetFolder = "";
            await entries.Add(hostnameEntry, cancellationToken);

            INetAppConnector primaryConnection = Get7ModeConnector();

            try
            {
                await GatherNodeConfiguration7Mode(_info.HostName, entries, primaryConnection,
                    progress.NextStepProgress("primary node"), cancellationToken);

            }
            finally
            {
                primaryConnection?.Dispose();
            }

            if (_info.Is7ModeInHa && !string.IsNullOrWhiteSpace(_info.PartnerHost))
            {
                // Reuses the variable for the partner connector, which is built from the partner
                // address and inherits credentials and settings from _config.
                primaryConnection = Get7ModePartnerConnector();

                try
                {
                    // The partner's data is labelled with the connector's InstanceId rather than a
                    // host name from _info.
                    await GatherNodeConfiguration7Mode(primaryConnection.InstanceId, entries, primaryConnection,
                        progress.NextStepProgress("partner node"), cancellationToken);
                }
                finally
                {
                    primaryConnection?.Dispose();
                }
            }

            Trace.Info("Configuration Collected successfully.");

            progress.Complete();
        }

        /// <summary>
        /// Two CRLF-terminated lines: the matched version text and "7-Mode" or "Cluster Mode".
        /// </summary>
        private Task<IManifestEntry> VersionEntry()
        {
            return MakeManifestEntry<MemoryBlob>("version.txt",
                                                        _info.NetAppVersion + "\r\n" + _info.NetAppMode + "\r\n");
        }

        private Task<IManifestEntry> HostnameEntry()
        {
            return MakeManifestEntry<MemoryBlob>("hostname.txt", _info.HostName);
        }

        /// <summary>
        /// Combines "vol status -r" and "disk show" for one host into a single file, each output
        /// preceded by its section marker line.
        /// </summary>
        private async Task<IManifestEntry> GetVolStatusDiskShow7Mode(INetAppConnector connector, string hostname,
                                                                   IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var progress = new StepProgressHandler(progressReport, 2, Trace);


            // Each file starts with "### GARTATRO SECTION:" markers naming the host and each
            // command, so several outputs can share one file.
            var tmpFile = await MakeManifestEntry<TempFile>("VolStatusDiskShow7_" + hostname + ".txt",
                                                               "### GARTATRO SECTION: Hostname: " + hostname + "\n");

            await tmpFile.AddContent("### GARTATRO SECTION: VolStatusR\n");
            await tmpFile.AddContent(await connector.RunCommand("vol status -r",
                                                                                   progress.NextStepProgress(),
                                                                                       cancellationToken,
                                                                                       response: RemoveResponseHeader));

            await tmpFile.AddContent("### GARTATRO SECTION: DiskShow\n");
            await tmpFile.AddContent(await connector.RunCommand("disk show",
                                                                                      progress.NextStepProgress(),
                                                                                          cancellationToken,
                                                                                          response: RemoveResponseHeader));


            return tmpFile;
        }

        /// <summary>
        /// Creates a file named entry name + "7_" + host, so "Df" on host h1 becomes "Df7_h1.txt",
        /// and writes a hostname marker and a section marker before the command output.
        /// </summary>
        private async Task<IManifestEntry> GetEntry7Mode(INetAppConnector connector, string hostname, string command, string entryName,
                                                      IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool isOptional)
        {
            var tmpFile = await MakeManifestEntry<TempFile>(entryName + "7_" + hostname + ".txt",
                                                               "### GARTATRO SECTION: Hostname: " + hostname + "\n");

            await tmpFile.AddContent("### GARTATRO SECTION: " + entryName + "\n");

            string r = await connector.RunCommand(command,
                                                             progressReport,
                                                             cancellationToken,
                                                             isOptional, response: RemoveResponseHeader);
            // A null result leaves the file with only its two section headers, so an entry is
            // still produced.
            if (r != null)
            {
                await tmpFile.AddContent(r);
            }
            return tmpFile;
        }

        /// <summary>
        /// Parses the "options" output into a dictionary. 7-Mode lines are flat "key value" pairs;
        /// Cluster Mode output is nested and keys become "context/key". Later duplicates overwrite
        /// earlier ones.
        /// </summary>
        private async Task<Dictionary<string, string>> GetOptions(INetAppConnector connector,
            IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // On 7-Mode it is split by space, and on CMode by tab
            // On both it skips empty lines
            var output = await connector.RunCommand(
                command: "options",
                progressReport: progressReport,
                cancellationToken: cancellationToken, response: RemoveResponseHeader);

            // Splitting on both CR and LF with empty entries removed handles either line ending
            // and drops blank lines.
            var options = output.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

            var dictionary = new Dictionary<string, string>();
            // Parser state for the nested format: the current section name, and a key whose value
            // is expected on the next line.
            string currentContext = "";
            string nextKey = "";
            bool waitingValue = false;
            foreach (var option in options)
            {
                if (_info.Is7Mode)
                {
                    // For "cf.hw_assist.enable on" the key is "cf.hw_assist.enable" and the value
                    // "on"; tokens after the second are ignored and single-token lines are
                    // skipped.
                    var parts = option.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length >= 2)
                    {
                        dictionary[parts[0]] = parts[1];
                    }
                }
                else
                {
                    // Checked before the four-space test because a seven-space line also starts
                    // with four spaces and would otherwise be read as a new key.
                    if (waitingValue && option.StartsWith("       "))
                    {
                        dictionary[currentContext + "/" + nextKey] = option.Trim();
                        waitingValue = false;
                        continue;
                    }

                    // An indented line under a section. For section "httpd" and line "    enable
                    // on" the stored key is "httpd/enable" with value "on"; a lone token is held
                    // until its value line arrives.
                    if (option.StartsWith("    "))
                    {
                        var parts = option.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 2)
                        {
                            dictionary[currentContext + "/" + parts[0]] = parts[1];
                        }
                        else if (parts.Length == 1)
                        {
                            nextKey = parts[0];
                            waitingValue = true;
                        }
                        else
                        {
                            Trace.Debug($"unexpected options entry: [{option}]");
                        }
                    }
                    else
                    {
                        // An unindented line with one token starts a new section; lines with
                        // several tokens are logged and leave the current section unchanged.
                        var parts = option.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 1)
                        {
                            currentContext = parts[0];
                        }
                        else if (parts.Length == 0)
                        {
                            currentContext = "";
                        }
                        else
                        {
                            Trace.Debug("info reading options: " + option);
                        }
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Collects one 7-Mode node: the combined vol status/disk show file, one file per listed
        /// command, and an optional lun show file, all labelled with instanceId.
        /// </summary>
        private async Task GatherNodeConfiguration7Mode(
            string instanceId, IManifestConsumer entries, INetAppConnector sshConnection, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            string[,] commandsAndNames = new string[,]
            {
                { "version", "VersionCli" },
                { "hostname", "Hostname" },
                { "cf partner", "CfPartner" },
                { "sysconfig -a", "SysconfigA7" },
                { "df", "Df" },
                { "df -S", "DfS" },
                { "df -A", "DfA" },
                { "df -A -S", "DfAS" },
                { "aggr show_space", "AggrShowSpace" },
                { "vol status", "VolStatus" },
                {"options httpd","WebAccess"}
            };
            // 22 cells / 2 gives 11 commands; the step count adds one, while lun show and the
            // combined file also draw steps from the same handler.
            int commandCount = commandsAndNames.Length / 2;
            var progress = new StepProgressHandler(progressReport, steps: commandCount + 1, Trace);

            // Add volume status -r and Disk Show outputs
            await entries.Add(await GetVolStatusDiskShow7Mode(
                sshConnection, instanceId, progress.NextStepProgress("VolStatusDiskShow"), cancellationToken), cancellationToken);

            Trace.Info("Colecting config for " + instanceId + " instance.");

            // These commands are required, so a failure in any of them propagates and stops the
            // node's gathering.
            for (int i = 0; i < commandCount; ++i)
            {
                await entries.Add(await GetEntry7Mode(sshConnection,
                    instanceId,
                                                                commandsAndNames[i, 0],
                                                                commandsAndNames[i, 1], progress.NextStepProgress(commandsAndNames[i, 1]), cancellationToken, isOptional: false), cancellationToken);
            }

            // Lun show might not be enabled and that is expected
            await entries.Add(await GetEntry7Mode(sshConnection, instanceId, "lun show", "LunShow", progress.NextStepProgress("LunShow"), cancellationToken, isOptional: true), cancellationToken);

            Trace.Info(instanceId + " Configuration Collected successfully.");

            progress.Complete();
        }


        /// <summary>
        /// Issues a "vol status" per node through "run -node" and saves each result as
        /// VolStatus_&lt;node&gt;.txt.
        /// </summary>
        private async Task AddNodesClusterMode(INetAppConnector connector, IManifestConsumer entries, string nodes,
                                               IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var lines = nodes.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var progress = new StepProgressHandler(progressReport, lines.Length - 3, Trace);

            // Skips the first two lines and the last one of the node listing. With 6 non-empty
            // lines, indices 2 to 4 give three nodes, which matches the Length - 3 steps; fewer
            // than 4 lines gives no iterations.
            for (int i = 2; i < lines.Length - 1; ++i)
            {
                var node = lines[i].Trim();

                var nodeStatus = await connector.RunCommand($"run -node {node} -command \"vol status\"", response: RemoveResponseHeader,
                    progressReport: progress.NextStepProgress("volume status for " + node), cancellationToken: cancellationToken);

                await entries.Add(await MakeManifestEntry<TempFile>($"VolStatus_{node}.txt", nodeStatus), cancellationToken);
            }
            progress.Complete();
        }

        /// <summary>
        /// Chooses the Cluster Mode or 7-Mode counter collector from the detected mode.
        /// </summary>
        private Task<NetAppPerformanceEntry> GetPerformanceCounters(IEnumerable<NetAppEntity> entities, NetAppPerformanceEntry previousEntry,
                                                                    IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            if (!_info.Is7Mode)
                return GetPerformanceCMode(entities, previousEntry, progressReport, cancellationToken);
            return GetPerformance7Mode(entities, previousEntry, progressReport, cancellationToken);
        }

        /// <summary>
        /// Uses fixed API queries: CPU counters from the system object and a broad set of protocol
        /// data, operation and latency counters from the volume object.
        /// </summary>
        private async Task<NetAppPerformanceEntry> GetPerformance7Mode(
            IEnumerable<NetAppEntity> entities, NetAppPerformanceEntry previousEntry, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Only logs an empty entity list; the queries below do not depend on it.
            if (!entities.Any())
            {
                Trace.Warn("Unexpected no Entities");
            }

            using (var connection = Get7ModeConnector())
            {
                var context = new Models.GatherPerformanceExecutionContext
                {
                    PreviousEntry = previousEntry,
                    ProgressReport = progressReport,
                    Connection = connection,

                    CpuPerformanceRequest = new Models.NodeEntities
                    {
                        Query = @"<perf-object-get-instances>
					                 <counters>
                                       <counter>cpu_elapsed_time</counter>
                                       <counter>avg_processor_busy</counter>
                                     </counters>
				                     <objectname>system</objectname>
				                   </perf-object-get-instances>"
                    },

                    VolumePerformanceRequest = new Models.VolumeEntities
                    {
                        Queries = new List<string>
                        {
                            @"<perf-object-get-instances>
				             <counters>
					     	    <counter>instance_name</counter>
					     	    <counter>node_name</counter>
					     	    <counter>instance_uuid</counter>
					     	    <counter>vserver_name</counter>
					     	    <counter>vserver_uuid</counter>
					     	    <counter>parent_aggr</counter>
					     	    <counter>cifs_read_data</counter>
					     	    <counter>cifs_write_data</counter>
					     	    <counter>cifs_other_data</counter>
					     	    <counter>cifs_read_ops</counter>
					     	    <counter>cifs_write_ops</counter>
					     	    <counter>cifs_other_ops</counter>
					     	    <counter>cifs_read_latency</counter>
					     	    <counter>cifs_write_latency</counter>
					     	    <counter>cifs_other_latency</counter>
					     	    <counter>nfs_read_data</counter>
					     	    <counter>nfs_write_data</counter>
					     	    <counter>nfs_other_data</counter>
					     	    <counter>nfs_read_ops</counter>
					     	    <counter>nfs_write_ops</counter>
					     	    <counter>nfs_other_ops</counter>
					     	    <counter>nfs_read_latency</counter>
					     	    <counter>nfs_write_latency</counter>
					     	    <counter>nfs_other_latency</counter>
					     	    <counter>san_read_data</counter>
					     	    <counter>san_write_data</counter>
					     	    <counter>san_other_data</counter>
					     	    <counter>san_read_ops</counter>
					     	    <counter>san_write_ops</counter>
					     	    <counter>san_other_ops</counter>
					     	    <counter>san_read_latency</counter>
					     	    <counter>san_write_latency</counter>
					     	    <counter>san_other_latency</counter>
					     	    <counter>read_data</counter>
					     	    <counter>write_data</counter>
					     	    <counter>read_ops</counter>
					     	    <counter>write_ops</counter>
					     	    <counter>other_ops</counter>
					     	    <counter>read_latency</counter>
					     	    <counter>write_latency</counter>
					     	    <counter>other_latency</counter>
				             </counters>
				             <objectname>volume</objectname>
				           </perf-object-get-instances>"
                        }
                    },
                    CancellationToken = cancellationToken
                };

                // Awaited inside the using block so the connection stays open until all requests
                // finish.
                return await ExecutePerformanceGathering(context);
            }
        }

        /// <summary>
        /// Serializes the sampling period, the start times of configuration and performance
        /// collection, and the entity list into perfConfig.json.
        /// </summary>
        private Task<IManifestEntry> FlushPerformanceConfig(
            IEnumerable<NetAppEntity> entities, NetAppGatherOptions options,
            DateTime collectionStart, DateTime performanceStart)
        {

            var collection = new
            {
                Period = new TimeSpan(hours: 0, minutes: 0, seconds: (int)options.FrequencyInSeconds),
                CollectionStart = collectionStart,
                PerformanceStart = performanceStart,
                CounterObjects = entities
            };

            return MakeManifestEntry<TempFile>("perfConfig.json", JObject.FromObject(collection));
        }

        /// <summary>
        /// Writes all buffered samples as one file {"T": [...]} and does nothing when the buffer is
        /// null or empty.
        /// </summary>
        private async Task FlushPerformanceEntries(IManifestConsumer entries,
            IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken = default(CancellationToken))
        {
            var progress = new StepProgressHandler(progressReport, 1, "Flushing Performance", Trace);

            if (_pendingPerformanceEntries != null && _pendingPerformanceEntries.Count > 0)
            {
                // Detaches the buffer before writing, so the next AddPerformanceEntry starts a new
                // list instead of reusing this one.
                var entriesToGather = _pendingPerformanceEntries;
                _pendingPerformanceEntries = null;

                var content = new JObject();
                content["T"] = JArray.FromObject(entriesToGather);

                await entries.Add(await MakeManifestEntry<TempFile>(
                                             string.Format("perf{0}.json", ++_perfEntryCounter), content), cancellationToken);
            }

            progress.Complete();
        }

        /// <summary>
        /// Buffers one sample and writes a file once the buffer reaches MaxPerfRecordsPerFile; null
        /// samples are ignored.
        /// </summary>
        private async Task AddPerformanceEntry(IManifestConsumer entries, NetAppPerformanceEntry perf,
            IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            if (perf is null) return;

            if (_pendingPerformanceEntries == null)
                _pendingPerformanceEntries = new List<NetAppPerformanceEntry>();

            var progress = new StepProgressHandler(progressReport, 1, Trace);
            _pendingPerformanceEntries.Add(perf);

            if (_pendingPerformanceEntries.Count >= MaxPerfRecordsPerFile)
            {
                await FlushPerformanceEntries(entries, progress.NextStepProgress(), cancellationToken);
            }

            progress.Complete();
        }

        /// <summary>
        /// Value placed in the version attribute of every XML request envelope, chosen by the
        /// detected mode.
        /// </summary>
        private string GetApiVersion()
        {
            if (!_info.Is7Mode)
                return "1.21";
            return "1.15";
        }

        /// <summary>
        /// Wraps the payload in a "netapp" element, posts it, and unwraps "results". A wrong root
        /// always throws; a "failed" status is logged and returns null when optional, otherwise
        /// throws. A missing results element leaves the status null and returns null without error.
        /// </summary>
        private async Task<XElement> XmlRequest(INetAppConnector connector, XElement xmlPayload,
                                                IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            var payload = new XElement("netapp", new XAttribute("version", GetApiVersion()), xmlPayload);

            XElement xmlResponse = await connector.PostXmlRequest(payload, progressReport, cancellationToken, optional);

            if (xmlResponse.Name.LocalName != "netapp")
            {
                throw new InvalidOperationException(
                    $"Unexpected root tag {xmlResponse.Name}");
            }

            // The results element is looked up in the response's own default namespace, so
            // namespaced replies still match.
            var results = xmlResponse.Element(xmlResponse.GetDefaultNamespace() + "results");
            var status = results?.Attribute("status")?.Value;

            if (status == "failed")
            {
                var reason = results.Attribute("reason")?.Value;
                var message = "API failed: " + reason;

                if (optional)
                {
                    Trace.Warn(message);
                    return null;
                }

                Trace.Error(message);
                throw new InvalidOperationException(message);
            }

            return results;
        }

        /// <summary>
        /// Builds the API element from its name and a single parameter element, e.g.
        /// volume-get-iter with max-records, and delegates to the main overload.
        /// </summary>
        private async Task<XElement> XmlRequest(INetAppConnector connector, string apiName, XElement apiParameters,
            IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional)
        {
            return await XmlRequest(connector, new XElement(apiName, apiParameters),
                progressReport,
                cancellationToken, optional);
        }

        /// <summary>
        /// Copies connection settings from _config but targets PartnerHost; it must be called after
        /// GetHostInfo, which supplies the partner values and sets UseHttp.
        /// </summary>
        private INetAppConnector Get7ModePartnerConnector()
        {
            var config = new NetAppConfig
            {
                Host = _info.PartnerHost,
                Port = _config.Port,
                User = _config.User,
                Password = _config.Password,
                UseHttp = _config.UseHttp,
                IgnoreServerCertificateErrors = _config.IgnoreServerCertificateErrors,
                RequestTimeoutSeconds = _config.RequestTimeoutSeconds
            };

            return new NetApp7ModeConnector(_info.PartnerHostName, Trace, config);
        }

        /// <summary>
        /// Builds the entity list for the detected mode. In 7-Mode primary and partner entities
        /// share one list; in Cluster Mode a failed query yields null. Each connector is disposed
        /// in finally, and progress completes even on exceptions.
        /// </summary>
        private async Task<IEnumerable<NetAppEntity>> GetNetAppEntities(IProgress<IProgressDetails> progressReport,
                                                                         CancellationToken cancellationToken)
        {
            var progress = new StepProgressHandler(progressReport, 3, Trace);

            INetAppConnector connector;

            try
            {
                if (_info.Is7Mode)
                {
                    var entities = new List<NetAppEntity>();

                    connector = Get7ModeConnector();
                    try
                    {
                        await GetNetAppEntities7Mode(connector, _info.HostName, entities,
                            progress.NextStepProgress(), cancellationToken);
                    }
                    finally
                    {
                        connector?.Dispose();
                    }

                    if (_info.Is7ModeInHa && !string.IsNullOrWhiteSpace(_info.PartnerHost))
                    {
                        connector = Get7ModePartnerConnector();
                        try
                        {
                            await GetNetAppEntities7Mode(connector, connector.InstanceId, entities,
                                progress.NextStepProgress(), cancellationToken);
                        }
                        finally
                        {
                            connector?.Dispose();
                        }
                    }

                    return entities;
                }
                else
                {
                    connector = this.GetCModeConnector();
                    try
                    {
                        return await GetNetAppEntitiesCMode(connector, progress.NextStepProgress(),
                            cancellationToken);
                    }
                    finally
                    {
                        connector?.Dispose();
                    }
                }
            }
            finally
            {
                progress.Complete();
            }
        }

        /// <summary>
        /// Adds a node entity, then one synthetic aggregate entity per distinct containing
        /// aggregate and one volume entity per volume, parented to its aggregate's synthetic id. A
        /// failed optional request returns before anything, including the node, is added.
        /// </summary>
        private async Task GetNetAppEntities7Mode(INetAppConnector connector, string node, ICollection<NetAppEntity> entities,
                                                  IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var response = await XmlRequest(connector, "volume-list-info",
                new XElement("verbose", 1),
                progressReport, cancellationToken, optional: true);

            if (response == null)
            {
                Trace.Warn("Wasn't able to get volumes from Webservice. Check log file for details");
                return;
            }

            Trace.Debug($"volume-list-info Respose: {response}");

            var ns = response.GetDefaultNamespace();
            var info = response.Element(ns + "volumes");

            Dictionary<string, string> aggregatesToUids = new Dictionary<string, string>();
            int nextId = 0;

            entities.Add(new NetAppEntity(node, node, "node", null, null, false));
            if (info != null)
            {
                foreach (var v in info.Elements(ns + "volume-info"))
                {
                    var name = v.Element(ns + "name")?.Value;
                    // Prefers instance-uuid and falls back to uuid; if neither exists the volume
                    // gets a null id.
                    var uid = v.Element(ns + "instance-uuid")?.Value ?? v.Element(ns + "uuid")?.Value;
                    var aggregate = v.Element(ns + "containing-aggregate")?.Value;

                    if (aggregate != null && !aggregatesToUids.ContainsKey(aggregate))
                    {
                        // Synthetic ids are "aggruid_0" plus a running count: the first is
                        // "aggruid_01", the tenth "aggruid_010". The count is local to this call.
                        aggregatesToUids.Add(aggregate, $@"aggruid_0{++nextId}");
                        entities.Add(new NetAppEntity(aggregatesToUids[aggregate], aggregate, "aggregate",
                                                        null, node, false));
                    }

                    entities.Add(new NetAppEntity(uid, name, "volume", null,
                                                   aggregate != null ? aggregatesToUids[aggregate] : null, false));
                }
            }
        }

        /// <summary>
        /// Reads up to 65535 volumes. An aggregate, identified by its real uuid, is added the first
        /// time it is seen; its node gets a synthetic id "node1", "node2" in order of first
        /// appearance. Volumes carry their style, aggregate uuid and root flag.
        /// </summary>
        private async Task<IEnumerable<NetAppEntity>> GetNetAppEntitiesCMode(
            INetAppConnector connector, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var response = await this.XmlRequest(connector, "volume-get-iter",
                new XElement("max-records", 65535),
                progressReport, cancellationToken, optional: true);

            if (response == null)
            {
                Trace.Warn("Wasn't able to get volumes from Webservice. Check log file for details");
                return null;
            }

            Trace.Debug($"volume-get-iter Respose: {response}");

            var ns = response.GetDefaultNamespace();
            var result = new List<NetAppEntity>();
            var aggregatesUids = new SortedSet<string>();
            var nodeUids = new Dictionary<string, string>();
            uint nextNodeUuid = 0;

            var attributesList = response.Element(ns + "attributes-list")?.Elements(ns + "volume-attributes");
            if (attributesList != null)
            {
                foreach (var item in attributesList)
                {
                    var identification = item.Element(ns + "volume-id-attributes");

                    var name = identification?.Element(ns + "name")?.Value;
                    var style = identification?.Element(ns + "style")?.Value;
                    // A missing node name becomes an empty string, so such aggregates share one
                    // node entity keyed by "".
                    var nodename = identification?.Element(ns + "node")?.Value ?? string.Empty;
                    var uid = identification?.Element(ns + "instance-uuid")?.Value ?? identification?.Element(ns + "uuid")?.Value;
                    var aggregatename = identification?.Element(ns + "containing-aggregate-name")?.Value;
                    var aggregateuid = identification?.Element(ns + "containing-aggregate-uuid")?.Value;
                    // Volumes without an aggregate uuid add no aggregate or node entity, and their
                    // volume entity has a null parent.
                    if (aggregateuid != null && aggregateuid != string.Empty && !aggregatesUids.Contains(aggregateuid))
                    {
                        aggregatesUids.Add(aggregateuid);
                        if (!nodeUids.ContainsKey(nodename))
                        {
                            nodeUids.Add(nodename, $"node{++nextNodeUuid}"); // CMode doesn't give us a node uuid
                            result.Add(new NetAppEntity(nodeUids[nodename], nodename, "node", null, null, false));
                        }
                        result.Add(new NetAppEntity(aggregateuid, aggregatename, "aggregate", null, nodeUids[nodename], false));
                    }

                    // Only the exact text "true" marks a node root volume; a missing element
                    // counts as false.
                    var isVolumeRoot = item.Element(ns + "volume-state-attributes")?.Element(ns +
                                                                                                  "is-node-root")
                                           ?.Value == "true";

                    result.Add(new NetAppEntity(uid, name, "volume", style, aggregateuid, isVolumeRoot));
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the CPU and volume queries from the query builder for the current entities and runs
        /// them on a fresh Cluster Mode connection.
        /// </summary>
        private async Task<NetAppPerformanceEntry> GetPerformanceCMode(IEnumerable<NetAppEntity> entities, NetAppPerformanceEntry previousEntry, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            using (var connection = GetCModeConnector())
            {
                var (cpuPerformanceRequest, volumePerformanceRequest) = NetAppClusterModeQueryBuilder.GetQueries(entities);

                var context = new Models.GatherPerformanceExecutionContext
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
        /// Runs the CPU query if one is set and every non-empty volume query, all as required
        /// requests so API failures throw, then builds an entry from the previous entry and the
        /// replies. Progress completes in finally even when a request fails.
        /// </summary>
        private async Task<NetAppPerformanceEntry> ExecutePerformanceGathering(Models.GatherPerformanceExecutionContext context)
        {
            var progress = new StepProgressHandler(context.ProgressReport, steps: 3, Trace);

            try
            {
                XElement cpuPerformance = null;

                if (!string.IsNullOrEmpty(context.CpuPerformanceRequest.Query))
                {
                    cpuPerformance = await XmlRequest(context.Connection,
                                                      XElement.Parse(context.CpuPerformanceRequest.Query),
                                                      progress.NextStepProgress("Getting CPU performance"),
                                                      context.CancellationToken,
                                                      optional: false);
                }

                List<XElement> listOfVolumePerformance = new List<XElement>();
                foreach (var item in context.VolumePerformanceRequest.Queries)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        listOfVolumePerformance.Add(await XmlRequest(context.Connection,
                                                                     XElement.Parse(item),
                                                                     progress.NextStepProgress("Getting Volumes performance"),
                                                                     context.CancellationToken,
                                                                     optional: false));
                    }
                }

                progress.NextStep("Parsing reply...");

                return new NetAppPerformanceEntry(context.PreviousEntry, cpuPerformance, listOfVolumePerformance);
            }
            finally
            {
                progress.Complete("Performance collected.");
            }
        }

        /// <summary>
        /// Drops as many leading lines from a reply as the stored header has newline characters.
        /// For a header "banner\n" the split gives two parts, so one line is skipped; with no
        /// header the reply is returned unchanged.
        /// </summary>
        private string RemoveResponseHeader(string sshResponse)
        {
            if (string.IsNullOrEmpty(_responseHeader))
                return sshResponse;

            var lines = _responseHeader.Split(new[] { '\n' }).Length - 1; // We start with a new line already
            var newResponse = sshResponse.Split(new[] { '\n' }).Skip(lines).ToArray();
            return string.Join("\n", newResponse);
        }
    }
}
