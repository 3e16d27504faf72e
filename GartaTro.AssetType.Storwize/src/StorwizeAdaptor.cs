/*
 * Collects configuration and performance data from a storage system by running list commands
 * through a connector and handing each command's text output to a manifest consumer as a file
 * entry. Initialization first lists the node canisters and keeps their IDs in the shared asset
 * information, and later steps use that list to run one hardware query per canister. The
 * performance gather first runs the full configuration gather, then starts statistics and samples
 * them on a fixed interval until the duration ends or is cancelled, periodically downloading the
 * accumulated statistics dump files as well.
 */
using GartaTro.AssetType.Storwize.Config;
using GartaTro.AssetType.Storwize.Helper;
using GartaTro.AssetType.Storwize.Resources;
using GartaTro.Collector.Common.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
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

namespace GartaTro.AssetType.Storwize
{
    /// <summary>
    /// Registers the adaptor under its identifiers and supplies a descriptor that names the
    /// configuration class and two gather types: one carrying a performance options class and a
    /// configuration-only one with no options.
    /// </summary>
    [AdaptorConfig("IBM_STORWIZE", "Storwize", "IBM Storwize Asset collector",
           Collector.Next.Interfaces.AdaptorFlag.None,
           null,
           "{'ConfigClass':'GartaTro.AssetType.Storwize.Config.StorwizeConfig, GartaTro.AssetType.Storwize, Version=1.0.0.0', \r\n" +
                       "                       'GatherTypes':[\r\n" +
                        "                        {'GatherType':'configAndPerformance', 'OptionsClass':'GartaTro.AssetType.Storwize.Config.StorwizePerformanceOptions, GartaTro.AssetType.Storwize, Version=1.0.0.0'},\r\n" +
                        "                        {'GatherType':'config', 'OptionsClass': null}\r\n" +
                       "                       ]\r\n" +
                      "                      }")]
    public class StorwizeAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Connection settings; Host and User are copied into the asset information at
        /// construction.
        /// </summary>
        private readonly StorwizeConfig _config;
        /// <summary>
        /// Every command and download goes through this connector, so tests can swap in a custom
        /// one through the second constructor.
        /// </summary>
        private readonly IStorwizeConnector _connection;
        /// <summary>
        /// Starts with only Host and User set; NodeCanisters stays null until initialization fills
        /// it, and GatherAsync checks for that null.
        /// </summary>
        private StorwizeInformation _assetInformation;

        public StorwizeAdaptor(Collector.Next.Interfaces.IAssetType assetType, StorwizeConfig config)
                : base(assetType, null)
        {
            ValidateConfig(config);
            _config = config;
            // Builds the default connector from the trace, the configuration and the session
            // telemetry, which is passed as null when there is no session.
            _connection = new StorwizeConnector(Trace, config, Session?.Telemetry);
            _assetInformation = new StorwizeInformation
            {
                Host = _config.Host,
                User = _config.User
            };
            // Downloaded statistics files are placed in this folder by DownloadStatsFiles.
            TargetFolder = "Collection";
            Trace.Debug($"New instance of {nameof(StorwizeAdaptor)} created.");
        }
        /// <summary>
        /// Same setup as the first constructor, but it uses the supplied connector and rejects a
        /// null one.
        /// </summary>
        public StorwizeAdaptor(Collector.Next.Interfaces.IAssetType assetType, StorwizeConfig config, IStorwizeConnector customConnector)
                : base(assetType, null)
        {
            ValidateConfig(config);
            Enforce.NotNull(customConnector, nameof(customConnector));
            _config = config;
            _connection = customConnector;
            _assetInformation = new StorwizeInformation
            {
                Host = _config.Host,
                User = _config.User
            };
            TargetFolder = "Collection";
            Trace.Debug($"New instance of {nameof(StorwizeAdaptor)} created.");
        }

        /// <summary>
        /// Only checks for null; the configuration's field values are not inspected here.
        /// </summary>
        private void ValidateConfig(StorwizeConfig config)
        {
            Enforce.NotNull(config, nameof(config));

        }

        #region Private Member Functions

        /// <summary>
        /// Returns the first comma-separated field of each output line, trimmed, as the canister
        /// ID. Because of -nohdr there is no header row to skip. For example, output
        /// "1,node1,...\n2,node2,..." gives ["1","2"]. A null or empty result gives an empty array.
        /// </summary>
        private async Task<string[]> GetCanisterNodes(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            string resultString = await _connection.RunCommand("lsnodecanister -nohdr -delim \",\"", progress, cancellationToken, true);

            string[] lines = string.IsNullOrEmpty(resultString) ? new string[0] : resultString.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> nodeIds = new List<string>();

            foreach (var line in lines)
            {
                nodeIds.Add(line.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim());
            }

            return nodeIds.ToArray();
        }

        /// <summary>
        /// Runs one command and wraps its text output in a temporary-file manifest entry. A null
        /// result yields a null entry instead of an empty file; isOptional is passed straight
        /// through to the connector.
        /// </summary>
        private async Task<IManifestEntry> ExecuteCommand(string command, string fileName, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool isOptional = false)
        {
            string resultString = await _connection.RunCommand(command, progress, cancellationToken, isOptional);

            if (resultString == null)
            {
                return null;
            }

            return await MakeManifestEntry<TempFile>(fileName, resultString);
        }
        #endregion

        /// <summary>
        /// Stores the canister IDs on the shared asset information and returns that object as JSON,
        /// so the returned JSON includes Host, User and NodeCanisters.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Initializing Storwize Adaptor...");

            _assetInformation.NodeCanisters = await GetCanisterNodes(progress, cancellationToken);

            Trace.Debug("Storwize Adaptor is initialized.");

            return JObject.FromObject(_assetInformation);
        }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Info("Collecting Configuration...");
            // The step total below depends on the canister count, so that count must be known
            // before the progress handler is built.
            if (_assetInformation.NodeCanisters == null)
            {
                await Initialize(null, cancellationToken);
            }
            // One step for Initialize, one per canister and thirteen for the fixed commands. With
            // 2 canisters this gives 2 + 14 = 16 steps, matching the calls below exactly.
            int progressSteps = (_assetInformation.NodeCanisters?.Length ?? 0) + 14;
            var progress = new Collector.Common.Progress.StepProgressHandler(progressReport, progressSteps, Trace);
            await Initialize(progress.NextStepProgress(), cancellationToken);

            // A null or empty canister list skips the per-canister hardware queries.
            if (_assetInformation.NodeCanisters?.Length > 0)
            {
                foreach (string nodeCanister in _assetInformation.NodeCanisters)
                {
                    await consumer.Add(
                        await ExecuteCommand($"lsnodecanisterhw -delim \",\" {nodeCanister}", $"lsnodecanisterhw_{nodeCanister}.txt", progress.NextStepProgress(), cancellationToken),
                        cancellationToken
                        );
                }
            }

            // Commands passed isOptional true here are lsnodecanister, lslicense, lsportfc and
            // lsportsas; the rest use the default of false.
            await consumer.Add(
                    await ExecuteCommand($"lsnodecanister -delim \",\"", "lsnodecanister.txt", progress.NextStepProgress(), cancellationToken, true),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lssystem -delim \",\"", "lssystem.txt", progress.NextStepProgress(), cancellationToken),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lsenclosure -delim \",\"", "lsenclosure.txt", progress.NextStepProgress(), cancellationToken),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lsdrive -delim \",\"", "lsdrive.txt", progress.NextStepProgress(), cancellationToken),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lslicense -delim \",\"", "lslicense.txt", progress.NextStepProgress(), cancellationToken, true),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lsvdisk -delim \",\"", "lsvdisk.txt", progress.NextStepProgress(), cancellationToken),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lsportfc -delim \",\"", "lsportfc.txt", progress.NextStepProgress(), cancellationToken, true),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lsportip -delim \",\"", "lsportip.txt", progress.NextStepProgress(), cancellationToken),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lsportsas -delim \",\"", "lsportsas.txt", progress.NextStepProgress(), cancellationToken, true),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lsmdisk -delim \",\"", "lsmdisk.txt", progress.NextStepProgress(), cancellationToken),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lsmdiskgrp -delim \",\"", "lsmdiskgrp.txt", progress.NextStepProgress(), cancellationToken),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lsarray -delim \",\"", "lsarray.txt", progress.NextStepProgress(), cancellationToken),
                    cancellationToken
                );

            await consumer.Add(
                    await ExecuteCommand($"lsiogrp -delim \",\"", "lsiogrp.txt", progress.NextStepProgress(), cancellationToken),
                    cancellationToken
                );

            progress.Complete();
            Trace.Info("Configuration Collected successfully.");
        }

        /// <summary>
        /// Takes IntervalInSeconds and DurationInSeconds from the options and writes the default
        /// interval back into the caller's options object.
        /// </summary>
        public async Task GatherAsync(StorwizePerformanceOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Enforce.NotNull(options, nameof(options));
            if (options.IntervalInSeconds == 0)
            {
                options.IntervalInSeconds = 120;
            }
            // With the default interval of 120, a duration of 60 is rejected, while a duration of
            // 120 allows one sampling pass.
            if (options.DurationInSeconds < options.IntervalInSeconds)
            {
                throw new ArgumentException("DurationInSeconds");
            }

            Trace.Info("Collecting Configuration & Performance...");

            // Integer division, so 600 / 120 gives 5 and 650 / 120 also gives 5. This count only
            // sizes the progress handler; the loop below is timed by the clock.
            int iterations = (int)options.DurationInSeconds/ (int)options.IntervalInSeconds;
            // Five fixed steps plus two per iteration: one for the wait between samples and one
            // for the sample itself. For 5 iterations that is 15 steps.
            var progress = new Collector.Common.Progress.StepProgressHandler(progressReport, 5 + iterations * 2, Trace);
            await Initialize(progress.NextStepProgress(), cancellationToken);

            // The whole configuration gather reports through a single step of this handler.
            await GatherAsync(consumer, progress.NextStepProgress("Config"), cancellationToken);

            // Turns seconds into whole minutes by integer division, with a floor of 1. For
            // example, 120 gives 2, 90 gives 1 and 30 gives 1 rather than 0.
            await _connection.RunCommand($"startstats -interval {Math.Max(1u, options.IntervalInSeconds / 60u)}", progress.NextStepProgress(), cancellationToken, true);
            uint iteration = 0;
            try
            {
                DateTime expectedEndTime = DateTime.UtcNow.AddSeconds(options.DurationInSeconds);
                // Starting at the current time makes the first sample run at once; later samples
                // are scheduled IntervalInSeconds apart from the previous schedule, not from when
                // the previous sample finished.
                DateTime nextPerfGathering = DateTime.UtcNow;
                while (DateTime.UtcNow < expectedEndTime)
                {
                    // One inner step per second of waiting, so an interval of 120 gives 120
                    // substeps.
                    var perfCollectionProgress = new Collector.Common.Progress.StepProgressHandler(progress.NextStepProgress(), (int)options.IntervalInSeconds, Trace);

                    while (DateTime.UtcNow < nextPerfGathering)
                    {
                        perfCollectionProgress.NextStep();
                        // A cancelled token makes this delay throw, which ends the loop through
                        // the catch below.
                        await Task.Delay(new TimeSpan(0, 0, 1), cancellationToken);
                    }
                    
                    await GrabPeriodicStats(consumer, iteration++, progress.NextStepProgress(), cancellationToken);

                    // Advancing from the planned time rather than from the current time keeps
                    // samples on a fixed grid. If a sample runs late, the next wait is shorter.
                    nextPerfGathering = nextPerfGathering.AddSeconds(options.IntervalInSeconds);
                    
                    perfCollectionProgress.Complete();
                }
            }
            catch (OperationCanceledException)
            {
                Trace.Info("Performance collection stopped.");
            }

            progress.Complete();
            Trace.Info("Configuration&Performance Collected successfully.");
        }

        /// <summary>
        /// Each call adds system and node-canister statistics as two files. The iteration number
        /// and the UTC timestamp make each file name unique, for example
        /// lssystemstats_3_&lt;timestamp&gt;.txt.
        /// </summary>
        private async Task GrabPeriodicStats(IManifestConsumer consumer, uint iteration, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            string timestamp = DateTime.UtcNow.ToString("yyyyMMddTHHmmss");
            // Five steps are reserved, but at most three are used: two commands and the optional
            // download.
            var progress = new Collector.Common.Progress.StepProgressHandler(progressReport, 5, Trace);
            await consumer.Add(
                    await MakeManifestEntry<TempFile>($"lssystemstats_{iteration}_{timestamp}.txt", await _connection.RunCommand("lssystemstats -delim \",\"", progress.NextStepProgress(), cancellationToken, false)),
                    cancellationToken
                );

            await consumer.Add(
                    await MakeManifestEntry<TempFile>($"lsnodecanisterstats_{iteration}_{timestamp}.txt", await _connection.RunCommand("lsnodecanisterstats -delim \",\"", progress.NextStepProgress(), cancellationToken, false)),
                    cancellationToken
                );

            // Statistics dump files are downloaded on iterations 0, 14, 28 and so on, so the first
            // sample always includes them.
            if (iteration % 14 == 0)
            {
                await DownloadStatsFiles(consumer, progress.NextStepProgress(), cancellationToken);
            }
        }

        private async Task DownloadStatsFiles(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // Lists the dump files without reporting progress, since null is passed for progress.
            string[] files = await GetStatsFileNames(null, cancellationToken);
            // Each file takes one substep. An empty list means no downloads and no steps.
            var progress = new Collector.Common.Progress.StepProgressHandler(progressReport, files.Length, Trace);

            foreach (var fileName in files)
            {
                // Files are fetched from the iostats dump folder as XML entries and stored under
                // TargetFolder.
                await consumer.Add(
                    await _connection.Download("/dumps/iostats/" + fileName, this, EntryDataTypes.Xml, TargetFolder, progress.NextStepProgress(), cancellationToken),
                    cancellationToken
                    );
            }
        }

        /// <summary>
        /// A line is kept only when it splits on spaces or tabs into exactly two fields, and the
        /// second field is used as the file name. For example, "3 abc" yields "abc". Blank lines
        /// and lines with any other field count are ignored.
        /// </summary>
        private async Task<string[]> GetStatsFileNames(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            string resultString = await _connection.RunCommand("lsdumps -prefix /dumps/iostats -nohdr", progress, cancellationToken, true);

            // A null result is logged as a warning and treated as having no files, so the download
            // step simply adds nothing.
            if (resultString == null)
            {
                Trace.Warn("lsdumps returned null. No iostats dumps could be found.");
                return new string[0];
            }

            List<string> files = new List<string>();
            string[] lines = resultString.Split(new[] { '\n' });
            foreach( string line in lines)
            {
                string[] values = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length == 2)
                {
                    files.Add(values[1].Trim());
                }
            }

            return files.ToArray();
        }
    }
}
