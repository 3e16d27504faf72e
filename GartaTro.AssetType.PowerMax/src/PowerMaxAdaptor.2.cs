/*
 * Collects VMAX/PowerMax data for the collector: it parses a symapi database file, reports its
 * product type and version, and pushes the database plus selected performance data into a manifest
 * consumer. Initialization builds the parser that the gather methods read through _assetInfo, and
 * those methods call Initialize before reading it. The combined gather opens each performance ZIP
 * and uses the performance query to pick nested ZIPs for the chosen SIDs and compute a time
 * window. It then copies only the dcf.gz entries stamped inside that window. A feature toggle read
 * at construction changes version limits, how VMAX_1_2 is gathered, and which errors are raised.
 */
using GartaTro.AssetType.PowerMax.Config;
using GartaTro.AssetType.PowerMax.Exceptions;
using GartaTro.AssetType.PowerMax.Helpers;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using GartaTro.AssetType.PowerMax.Resources;

namespace GartaTro.AssetType.PowerMax
{
    // Registers the asset type. The embedded config names PowerMaxConfig as the settings class,
    // plus a 'configAndPerformance' gather taking PowerMaxGatherOptions and an option-less
    // 'config' gather. It also lists three query types whose options and result classes match the
    // three QueryAsync overloads below.
    [AdaptorConfigAttribute(
      assetTypeId: "POWERMAX", adaptorAssembly: "GartaTro.AssetType.PowerMax",
      description: "GartaTro Collector asset type collector implementation for VMAX/PowerMax",
      flags: Collector.Next.Interfaces.AdaptorFlag.None,
      extensions: null,
      config: "{'ConfigClass':'GartaTro.AssetType.PowerMax.Config.PowerMaxConfig, GartaTro.AssetType.PowerMax, Version=1.0.0.0', \r\n" +
              "                       'GatherTypes':[\r\n" +
              "                        {'GatherType':'configAndPerformance', 'OptionsClass':'GartaTro.AssetType.PowerMax.Config.PowerMaxGatherOptions, GartaTro.AssetType.PowerMax, Version=1.0.0.0'},\r\n" +
              "                        {'GatherType':'config', 'OptionsClass': null}\r\n" +
              "                       ], \r\n" +
              "                       'QueryTypes' : [{'QueryType':'info', 'OptionsClass': null, 'ResultClass': 'GartaTro.AssetType.PowerMax.Helpers.IPowerMaxSymApiDbParser, GartaTro.AssetType.PowerMax, Version=1.0.0.0'},\r\n" +
              "                                       {'QueryType':'PerformanceInformation', 'OptionsClass': 'GartaTro.AssetType.PowerMax.Helpers.PowerMaxPerformanceOptions, GartaTro.AssetType.PowerMax, Version=1.0.0.0', \r\n" +
              "                                        'ResultClass': 'GartaTro.AssetType.PowerMax.Helpers.PowerMaxPerformanceInformation, GartaTro.AssetType.PowerMax, Version=1.0.0.0'},\r\n" +
              "                                       {'QueryType':'PowerMaxLegacyPerformanceInformation', 'OptionsClass': 'GartaTro.AssetType.PowerMax.Helpers.PowerMaxLegacyPerformanceOptions, GartaTro.AssetType.PowerMax, Version=1.0.0.0', \r\n" +
              "                                        'ResultClass': 'GartaTro.AssetType.PowerMax.Helpers.PowerMaxLegacyPerformanceInformation, GartaTro.AssetType.PowerMax, Version=1.0.0.0'}]\r\n" +
              "                      }"
      )]
    public class PowerMaxAdaptor : AssetAdaptorBase
    {
        // Checked in the constructor, so SymApiDbBinPath is non-blank and names an existing file
        // at creation time.
        private readonly PowerMaxConfig _config;
        // Parser for the symapi database; null until InitializationCallback runs, and replaced by
        // a fresh parser on each run.
        private IPowerMaxSymApiDbParser _assetInfo;
        // Captured once at construction. When on, it lifts the rejection of database major version
        // 10 and above, adds VMAX_1_2 performance ZIPs unopened, and adds extra errors in the
        // performance query.
        private readonly bool _isPmax4ToggleEnabled;

        // Formatted into performance-query error messages when the toggle is on; separate from
        // PowerMaxConfig.SupportLink.
        const string SupportLink = "https://support.vendor.example/help/performance";

        public PowerMaxAdaptor(Collector.Next.Interfaces.IAssetTypeInformation assetType, PowerMaxConfig config)
          : base(assetType, null)
        {
            // A missing config, a blank path or an absent file fails before any field is set; the
            // FileNotFoundException carries the path as its message.
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.SymApiDbBinPath, nameof(config.SymApiDbBinPath));
            if (!File.Exists(config.SymApiDbBinPath))
            {
                throw new FileNotFoundException(config.SymApiDbBinPath);
            }
            this._config = config;
            TargetFolder = "Collection";
            Trace.Debug("New instance of PowerMaxAdaptor created.");
            // The toggle is read only here, so a flag change affects only adaptors created
            // afterwards.
            _isPmax4ToggleEnabled = Session.Feature.IsEnabled("01_23_42109_VMAX4");
        }
      
        public override string AssetTypeId
        {
            get
            {
                // Before initialization, or when the parser could not classify the product, this
                // falls back to the registered asset type id, which is null without an asset type.
                // Otherwise it reports the product type's enum name, e.g. VMAX_1_2.
                if (_assetInfo != null && _assetInfo.ProductType != PowerMaxProductType.Unknown)
                {
                    return _assetInfo.ProductType.ToString();
                }
                return base.AssetType?.Id;
            }
        }

        protected override Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress = null, CancellationToken cancellationToken = default)
        {
            Trace.Debug("Initializing PowerMax Adaptor...");
            // Sets the default timeout for regexes created later in this application domain
            // without their own timeout, including the static Regex.Match used in GatherPerFiles.
            // A match running past 100 ms then throws RegexMatchTimeoutException.
            AppDomain.CurrentDomain.SetData("REGEX_DEFAULT_MATCH_TIMEOUT", TimeSpan.FromMilliseconds(100));
            // Each initialization builds a new parser from the configured file, replacing any
            // earlier one.
            _assetInfo = new PowerMaxSymApiDbParser(Trace, _config.SymApiDbBinPath, _isPmax4ToggleEnabled);
            // Database major version 10 or higher is refused unless the toggle is on; e.g. Major
            // 10 with the toggle off throws PowerMaxParserException naming the version.
            if(_assetInfo.Major >= 10 && !_isPmax4ToggleEnabled)
            {
                throw new PowerMaxParserException("symapi_db v" + _assetInfo.Version + " - VMAX4/PowerMax is not yet supported.");
            }
            Trace.Debug("PowerMax Adaptor is initialized.");
            progress?.Report(new ProgressDetails(Language.InitializationCallback_Connected, 100.0));
            // The parser's public state, serialized to JSON, is the initialization result. The
            // work is synchronous, so a completed task is returned.
            return Task.FromResult(JObject.FromObject(_assetInfo));
        }


        // Backs the 'info' query. It returns _assetInfo as left after Initialize.
        public async Task<IPowerMaxSymApiDbParser> QueryAsync(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            await Initialize(progressReport, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            return _assetInfo;
        }



        // Backs the legacy performance query. A helper reduces the given paths and folder to valid
        // files for SelectedSymId, and the result only wraps that list; nothing here opens the
        // files.
        public Task<PowerMaxLegacyPerformanceInformation> QueryAsync(PowerMaxLegacyPerformanceOptions powerMaxLegacyPerformanceOptions, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(powerMaxLegacyPerformanceOptions, nameof(powerMaxLegacyPerformanceOptions));

            var filePaths = PowerMaxLegacyPerfFileValidationHelper.GetValidPowerMaxLegacyPerfFiles(powerMaxLegacyPerformanceOptions.FilePaths, powerMaxLegacyPerformanceOptions.FolderPath, powerMaxLegacyPerformanceOptions.SelectedSymId);

            var powerMaxLegacyPerformanceInfo = new PowerMaxLegacyPerformanceInformation()
            {
                FilePaths = filePaths,
            };

            return Task.FromResult(powerMaxLegacyPerformanceInfo);
        }

        // Configuration-only gather in three progress steps: initialize, add the symapi database
        // file as a binary entry, then write Version.json.
        public override async Task GatherAsync(
          Collector.Next.Interfaces.IManifestConsumer consumer,
          IProgress<IProgressDetails> progressReport = null,
          CancellationToken cancellationToken = default)
        {
            Trace.Info("Collecting Configuration...");
            StepProgressHandler progress = new StepProgressHandler(progressReport, 3, this.Trace);
            await Initialize(progress.NextStepProgress(), cancellationToken).ConfigureAwait(false);
            progress.NextStep(Language.GatherAsync_Gathering_Host_List);
            await consumer.Add(MakeManifestEntry<LocalFile>(_assetInfo.Filename, EntryDataTypes.Binary), cancellationToken);
            progress.NextStep(Language.GatherAsync_Gathering_Version);

            // Version.json holds the first parsed SID, or null when the database lists none, and
            // the version as Major.Minor; e.g. Major 10 and Minor 2 give "10.2".
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("Version.json", JObject.FromObject(new
            {
                FirstSid = _assetInfo.SymIds.FirstOrDefault()?.Sid,
                Version = string.Format("{0}.{1}", _assetInfo.Major, _assetInfo.Minor)
            })), cancellationToken);

            progress.Complete(Language.GatherAsync_Complete);
            Trace.Info("Configuration Collected successfully.");
        }

        public async Task GatherAsync(
          PowerMaxGatherOptions options,Collector.Next.Interfaces.IManifestConsumer consumer,
          IProgress<IProgressDetails> progressReport = null,CancellationToken cancellationToken = default)
        {
            Enforce.NotNull(options, nameof(options));
            // With neither SIDs nor performance files, this falls back to the configuration-only
            // gather. With performance files but no SIDs, the next check rejects the call.
            if (options.SelectedSids==null || !options.SelectedSids.Any())
            {
                if (options.PerformanceFiles == null || !options.PerformanceFiles.Any())
                {
                    await GatherAsync(consumer, progressReport, cancellationToken).ConfigureAwait(false);
                    return;
                }
            }

            // From here SelectedSids is non-empty, which the Version.json entry and the per-ZIP
            // SID filter rely on.
            Enforce.NotNullOrEmpty(options.SelectedSids, "");
            Trace.Info(string.Format("Collecting Configuration & Performance... {0}", JObject.FromObject(options)));
            // Five steps are declared; when no performance files are given, only the early steps
            // are advanced before Complete.
            StepProgressHandler progress = new StepProgressHandler(progressReport, 5, this.Trace);
            await Initialize(progress.NextStepProgress(), cancellationToken).ConfigureAwait(false);
            progress.NextStep(Language.GatherAsync_Gathering_Host_List);
            await consumer.Add(MakeManifestEntry<LocalFile>(_assetInfo.Filename, EntryDataTypes.Binary),cancellationToken);
            progress.NextStep(Language.GatherAsync_Gathering_Version);
            
            // Unlike the configuration-only gather, FirstSid here is the first selected SID, not
            // the first SID parsed from the database.
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("Version.json", JObject.FromObject(new
            {
                FirstSid = options.SelectedSids.First(),
                Version = string.Format("{0}.{1}", _assetInfo.Major, _assetInfo.Minor)
            })), cancellationToken);
            

            if (options.PerformanceFiles != null && options.PerformanceFiles.Any())
            {
                // Each performance ZIP is one step of a nested progress handler sized to the
                // number of ZIPs.
                StepProgressHandler targetsProgress = new StepProgressHandler(progress.NextStepProgress("Open Perf ZIPs"), 
                    options.PerformanceFiles.Count(), this.Trace);

                foreach (string perfZipFile in options.PerformanceFiles)
                {
                    var fileStep = targetsProgress.NextStep(perfZipFile);
                    // A missing ZIP throws FileNotFoundException after entries from earlier ZIPs
                    // have already been added to the consumer.
                    if (!File.Exists(perfZipFile))
                    {
                        throw new FileNotFoundException(perfZipFile);
                    }

                    // With the toggle on and a VMAX_1_2 product, the whole ZIP is added as one
                    // binary entry with no SID or time filtering; otherwise it is opened and
                    // filtered below.
                    if (_isPmax4ToggleEnabled && _assetInfo.ProductType == PowerMaxProductType.VMAX_1_2)
                    {
                        await consumer.Add(MakeManifestEntry<LocalFile>(perfZipFile, EntryDataTypes.Binary), cancellationToken);
                    }
                    else
                    {
                        // Two sub-steps per ZIP: scanning it with the performance query, then
                        // gathering its kept nested ZIPs.
                        var fileProgress = new StepProgressHandler(fileStep.ToProgress(), 2, this.Trace);
                        // The query copies each matching nested ZIP to a temp file and returns the
                        // window. It throws when no selected SID appears in the ZIP, which ends
                        // the whole gather.
                        var powerMaxPerformanceInformation = await QueryAsync(new PowerMaxPerformanceOptions()
                        {
                            ZipFile = perfZipFile,
                            SelectedSymIds = options.SelectedSids,
                            PerformanceDuration = options.PerformanceDuration
                        }, fileProgress.NextStepProgress(), cancellationToken).ConfigureAwait(false);

                        var gatherProgress = new StepProgressHandler(fileProgress.NextStepProgress("Gathering"), powerMaxPerformanceInformation.FileInfos.Count(), this.Trace);
                        foreach (PowerMaxFileInfo fileInfo in powerMaxPerformanceInformation.FileInfos)
                        {
                            // Every kept file is filtered against the same RangeStartDate, so
                            // entries older than the window are dropped even inside a nested ZIP
                            // that overlaps it.
                            await GatherPerFiles(consumer, cancellationToken, fileInfo, powerMaxPerformanceInformation.RangeStartDate, gatherProgress).ConfigureAwait(false);
                        }
                    }
                }
                targetsProgress.Complete();
            }
            progress.Complete(Language.GatherAsync_Complete);
            Trace.Info("Configuration&Performance Collected successfully.");
        }

        // Copies the timestamped dcf.gz entries of one nested ZIP into the consumer as gz entries.
        // It reads the temp file made by the performance query.
        async private Task GatherPerFiles(Collector.Next.Interfaces.IManifestConsumer consumer, CancellationToken cancellationToken, PowerMaxFileInfo file, DateTime rangeStart, IStepProgressHandler gatherProgress)
        {
            // A nested ZIP ending before the window is skipped but still takes its progress step,
            // keeping the step count aligned.
            if (file.End < rangeStart)
            {
                gatherProgress.NextStep(file.FileName + " skipped");
                return;
            }
            using (ZipArchive zip = ZipFile.Open(file.LocalZip.LocalFileName, ZipArchiveMode.Read))
            {
                StepProgressHandler zipGatherProgress = new StepProgressHandler(gatherProgress.NextStepProgress(file.FileName), zip.Entries.Count, this.Trace);
                foreach (var dcfEntry in zip.Entries)
                {
                    zipGatherProgress.NextStep(dcfEntry.Name);

                    // A name needs 8 digits, underscore, 4 digits, underscore, 12 digits, then
                    // .dcf.gz somewhere after, matched case-insensitively. Entries that do not
                    // match are skipped silently.
                    Match m = Regex.Match(dcfEntry.Name, "(\\d{8})_(\\d{4})_(\\d{12}).*\\.dcf\\.gz", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        // The 8- and 4-digit groups are joined into a yyyyMMddHHmm stamp in
                        // invariant culture. Digits that form no real date or time, such as month
                        // 13, make ParseExact throw FormatException.
                        DateTime dt = DateTime.ParseExact(m.Groups[1].Value + m.Groups[2].Value, "yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture);
                        // Only this stamp is compared with the window start; an entry stamped
                        // before it is dropped.
                        if (dt < rangeStart)
                        {
                            continue;
                        }

                        Trace.Info("Adding Perf file " + dcfEntry.Name + "...");
                        // The entry stream stays open only while the manifest entry is built and
                        // added.
                        using (var stream = dcfEntry.Open())
                        {
                            await consumer.Add(await MakeManifestEntry<TempFile>(dcfEntry.Name, EntryDataTypes.Gz, stream), cancellationToken);
                        }
                    }
                }
            }
        }


        // Backs the 'PerformanceInformation' query. It scans one ZIP of nested ZIPs and keeps
        // those for the selected SIDs. It also derives a window that ends at the latest kept file
        // end and starts no earlier than that end minus PerformanceDuration.
        public async Task<PowerMaxPerformanceInformation> QueryAsync(PowerMaxPerformanceOptions performanceOptions, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Sentinels: rangeEnd stays at MinValue only if no entry matched a selected SID, which
            // is how that case is detected below.
            DateTime rangeStart = DateTime.MaxValue;
            DateTime rangeEnd = DateTime.MinValue;
            var zipFiles = new List<PowerMaxFileInfo>();
            bool hasValidFiles = false;

            using (ZipArchive zip = ZipFile.Open(performanceOptions.ZipFile, ZipArchiveMode.Read))
            {
                StepProgressHandler zipProgress = new StepProgressHandler(progress, zip.Entries.Count, Trace);
                foreach (var dcfEntry in zip.Entries)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    zipProgress.NextStep(dcfEntry.Name);
                    // Built from the entry name alone; only entries it marks Valid are considered.
                    var fi = new PowerMaxFileInfo(dcfEntry.Name);

                    if (fi.Valid)
                    {
                        hasValidFiles = true;
                        // Entries with a valid name but another SID still count toward
                        // hasValidFiles, so the two errors below tell "no usable files" apart from
                        // "SID not present".
                        if (performanceOptions.SelectedSymIds.Contains(fi.Sid))
                        {
                            if (fi.End > rangeEnd)
                            {
                                rangeEnd = fi.End;
                            }
                            // The running start moves earlier only when this file starts earlier,
                            // and it is limited to this file's End minus the duration. With a
                            // 7-day duration, a file from day 0 to day 10 sets it to day 3.
                            if (fi.Start<rangeStart)
                            {
                                rangeStart = fi.Start < fi.End - performanceOptions.PerformanceDuration ? fi.End - performanceOptions.PerformanceDuration : fi.Start;
                            }
                            
                            // Files are judged against the running start, so a file kept here can
                            // fall outside the final window; the filter after the loop removes
                            // those. With AreZipFilesRequired false, nothing is copied and
                            // FileInfos comes back empty, while the range is still computed.
                            if (fi.End >= rangeStart && performanceOptions.AreZipFilesRequired)
                            {
                                // The nested ZIP is copied to a temp file because the outer
                                // archive is closed when this method returns, and GatherPerFiles
                                // reopens the copy by its local file name.
                                fi.LocalZip = new TempFile(null, dcfEntry.Name, EntryDataTypes.Zip);
                                using (var stream = dcfEntry.Open())
                                {
                                    await fi.LocalZip.AddContent(stream);
                                }

                                Trace.Info(string.Format("Found perf file {0} for SID {1} range [{2}- {3}]", fi.FileName, fi.Sid, fi.Start, fi.End));
                                zipFiles.Add(fi);
                            }
                        }
                    }
                }
            }

            // With the toggle on, a ZIP holding no validly named entries at all raises an error
            // pointing to the performance support link.
            if (!hasValidFiles && _isPmax4ToggleEnabled)
            {
                throw new PowerMaxPerformanceException(string.Format(Language.No_DCF_Zip_Found, SupportLink));
            }

            // When no entry matches any selected SID, the error carries the support link only if
            // the toggle is on.
            if (rangeEnd == DateTime.MinValue)
            {
                throw _isPmax4ToggleEnabled ? new PowerMaxPerformanceException(string.Format(Language.SymId_NotFound_InPerfFiles_WithSupportLink, SupportLink)) :
                    new PowerMaxPerformanceException(Language.SymId_NotFound_InPerfFiles);
            }
            // Final clamp, so the window reaches back at most PerformanceDuration from rangeEnd.
            if (rangeStart < rangeEnd - performanceOptions.PerformanceDuration)
            {
                rangeStart = rangeEnd - performanceOptions.PerformanceDuration;
            }

            // Worked case with a 7-day duration: file A spans day 0 to 2 and file B day 5 to 10.
            // After A, start is 0 and end is 2; after B, end is 10 and start stays 0 because B
            // starts later. The clamp moves start to day 3, and this filter drops A, which ends at
            // day 2.
            zipFiles = zipFiles.Where(r => r.End > rangeStart).ToList();

            Trace.Info(string.Format("Performance Range set from {0} to {1}", rangeStart, rangeEnd));
            var sfi = new PowerMaxPerformanceInformation()
            {
                FileInfos = zipFiles,
                RangeStartDate = rangeStart,
                RangeEndDate = rangeEnd
            };
            return sfi;
        }
    }
}
