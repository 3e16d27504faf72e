/*
 * Turns a storage array's system database file, optional performance archives and an optional
 * implementation file into entries of a collection manifest. Initialization parses the database
 * file once into _assetInfo, which AssetTypeId and both gather paths then read after awaiting
 * Initialize. The options gather adds the database file and a Version.json. For each performance
 * archive it either adds the archive whole or asks the performance query for the inner zips of the
 * chosen ids inside the time window, then passes them to GatherPerFiles, which adds only the
 * .dcf.gz entries that start inside that window. Separate query overloads report the parsed
 * database, legacy performance files, and whether an implementation file mentions an id.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Compression;
using GartaTro.AssetType.PowerMax.Config;
using System.Collections.Generic;
using GartaTro.Collector.Next.AssetType;
using GartaTro.AssetType.PowerMax.Resources;
using System.Text.RegularExpressions;
using GartaTro.AssetType.PowerMax.Helpers;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.AssetType.PowerMax.Exceptions;

namespace GartaTro.AssetType.PowerMax {
    // The configJson ties gather type configAndPerformance to PowerMaxGatherOptions and gather
    // type config to no options. It ties each query type to an options class and a result class,
    // matching the GatherAsync and QueryAsync overloads below.
    [AdaptorConfig(
            "POWERMAX",
            "GartaTro.AssetType.PowerMax",
            "GartaTro Collector asset type collector implementation for VMAX/PowerMax",
                 flags: AdaptorFlag.None,
             configJson:"{'ConfigClass':'GartaTro.AssetType.PowerMax.Config.PowerMaxConfig, GartaTro.AssetType.PowerMax, Version=1.0.0.0', \r\n                       'GatherTypes':[\r\n                        {'GatherType':'configAndPerformance', 'OptionsClass':'GartaTro.AssetType.PowerMax.Config.PowerMaxGatherOptions, GartaTro.AssetType.PowerMax, Version=1.0.0.0'},\r\n                        {'GatherType':'config', 'OptionsClass': null}\r\n                       ], \r\n                       'QueryTypes' : [{'QueryType':'info', 'OptionsClass': null, 'ResultClass': 'GartaTro.AssetType.PowerMax.Helpers.IPowerMaxSymApiDbParser, GartaTro.AssetType.PowerMax, Version=1.0.0.0'},\r\n                                       {'QueryType':'PerformanceInformation', 'OptionsClass': 'GartaTro.AssetType.PowerMax.Helpers.PowerMaxPerformanceOptions, GartaTro.AssetType.PowerMax, Version=1.0.0.0', \r\n                                        'ResultClass': 'GartaTro.AssetType.PowerMax.Helpers.PowerMaxPerformanceInformation, GartaTro.AssetType.PowerMax, Version=1.0.0.0'},\r\n                                       {'QueryType':'PowerMaxLegacyPerformanceInformation', 'OptionsClass': 'GartaTro.AssetType.PowerMax.Helpers.PowerMaxLegacyPerformanceOptions, GartaTro.AssetType.PowerMax, Version=1.0.0.0', \r\n                                        'ResultClass': 'GartaTro.AssetType.PowerMax.Helpers.PowerMaxLegacyPerformanceInformation, GartaTro.AssetType.PowerMax, Version=1.0.0.0'},\r\n                                       {'QueryType':'PowerMaxImplFileInformation', 'OptionsClass': 'GartaTro.AssetType.PowerMax.Helpers.PowerMaxImplFileOptions, GartaTro.AssetType.PowerMax, Version=1.0.0.0', \r\n                                        'ResultClass': 'System.Boolean'}]\r\n                      }")]
    public class PowerMaxAdaptor : AssetAdaptorBase {
        private readonly PowerMaxConfig _config;
        // Assigned only in InitializationCallback, so it stays null until initialization has run.
        private IPowerMaxSymApiDbParser _assetInfo;
        // Inserted into the no-data and id-not-found messages thrown by the performance query.
        const string SupportLink = "https://support.example/search?q=vmax";

        // Fails fast: a null config, a blank database path or a missing database file throws
        // before any collection starts.
        public PowerMaxAdaptor(IAssetTypeInformation assetType, PowerMaxConfig config)
           : base(assetType, null) {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.SymApiDbBinPath, nameof(config.SymApiDbBinPath));
            if (!File.Exists(config.SymApiDbBinPath)) {
                throw new FileNotFoundException(config.SymApiDbBinPath);
            }
            _config = config;
            TargetFolder = "Collection";
            Trace.Debug("New instance of PowerMaxAdaptor created.");
        }

        // Gives the parsed product type's name once initialization has found one other than None.
        // Before that it falls back to the registered asset type id, which is null if AssetType is
        // null.
        public override string AssetTypeId {
            get {
                if (_assetInfo != null && _assetInfo.ProductType != Helpers.PowerMaxProductType.None) {
                    return _assetInfo.ProductType.ToString();
                } else {
                    return AssetType?.Id;
                }
            }
        }
        

        // False when there is no session or no feature service, so the parser then runs with the
        // toggle off.
        private bool IsSE104ToggleEnabled => 
        Session?.Feature?.IsEnabled("07-2026_LOP01-420_SE104_Support") ?? false;
        protected override Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken) {
            Trace.Debug("Initializing PowerMax Adaptor...");
            // Sets the default match timeout for every Regex in this AppDomain that is built
            // without an explicit timeout, so a pathological name cannot stall parsing
            // indefinitely.
            AppDomain.CurrentDomain.SetData("REGEX_DEFAULT_MATCH_TIMEOUT", TimeSpan.FromSeconds(5));
            _assetInfo = new PowerMaxSymApiDbParser(Trace, _config.SymApiDbBinPath, IsSE104ToggleEnabled);
            Trace.Debug("PowerMax Adaptor is initialized.");
            progress?.Report(new Collector.Common.Progress.ProgressDetails(Language.InitializationCallback_Connected, 100));
            // The parser is serialized as-is, so its public properties become the initialization
            // result.
            return Task.FromResult(JObject.FromObject(_assetInfo));
        }
        // Awaits initialization so the returned parser has been built from the current database
        // file.
        public async Task<IPowerMaxSymApiDbParser> QueryAsync(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken) {
            await Initialize(progressReport, cancellationToken);
            return _assetInfo;
        }

        public Task<PowerMaxLegacyPerformanceInformation> QueryAsync(PowerMaxLegacyPerformanceOptions powerMaxLegacyPerformanceOptions, IProgress<IProgressDetails> progress, CancellationToken cancellationToken) {
            Enforce.NotNull(powerMaxLegacyPerformanceOptions, nameof(powerMaxLegacyPerformanceOptions));
            // Selecting the files is left wholly to the helper; this overload only wraps the paths
            // it returns.
            var perfFilePaths = PowerMaxLegacyPerfFileValidationHelper.GetValidPowerMaxLegacyPerfFiles(powerMaxLegacyPerformanceOptions.FilePaths,powerMaxLegacyPerformanceOptions.FolderPath,powerMaxLegacyPerformanceOptions.SelectedSymId);
            return Task.FromResult(new PowerMaxLegacyPerformanceInformation(){FilePaths = perfFilePaths});
        }
        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken) {
            Trace.Info("Collecting Configuration...");

            // Three steps: initialize, add the database file, add Version.json.
            var progress = new StepProgressHandler(progressReport, 3, Trace);
            await Initialize(progress.NextStepProgress(), cancellationToken);

            progress.NextStep(Language.GatherAsync_Gathering_Host_List);
            await consumer.Add(MakeManifestEntry<LocalFile>(_assetInfo.Filename, EntryDataTypes.Binary), cancellationToken);
           
            progress.NextStep(Language.GatherAsync_Gathering_Version);
            // The serial number is the parser's first id, or null when it found none; the version
            // is Major.Minor, e.g. 10 and 1 give "10.1".
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("Version.json", JObject.FromObject(new {
                serialNumber = _assetInfo.SymIds?.FirstOrDefault()?.Sid, version = $"{_assetInfo.Major}.{_assetInfo.Minor}"
            })), cancellationToken);


            progress.Complete(Language.GatherAsync_Complete);
            Trace.Info($"Configuration Collected successfully.");

        }
        public async Task GatherAsync(PowerMaxGatherOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken) {
            Enforce.NotNull(options, nameof(options));
            // With neither ids nor performance files chosen, this falls back to the
            // configuration-only gather.
            if ((options.SelectedSids == null || !options.SelectedSids.Any()) && (options.PerformanceFiles == null || !options.PerformanceFiles.Any())) {
                 await GatherAsync(consumer, progressReport, cancellationToken);
                 return;
                 
            }
            // Past this point performance files without any selected id are rejected.
            Enforce.NotNullOrEmpty(options.SelectedSids, "");
            Trace.Info($"Collecting Configuration & Performance... {Newtonsoft.Json.Linq.JObject.FromObject(options)}");

            // Five steps: initialize, database file, Version.json, performance archives,
            // implementation file.
            var progress = new StepProgressHandler(progressReport, 5, Trace);
            await Initialize(progress.NextStepProgress(), cancellationToken);

            progress.NextStep(Language.GatherAsync_Gathering_Host_List);
            await consumer.Add(MakeManifestEntry<LocalFile>(_assetInfo.Filename, EntryDataTypes.Binary), cancellationToken);
           
            progress.NextStep(Language.GatherAsync_Gathering_Version);
            // Unlike the configuration-only path, the serial number here is the first selected id,
            // not the parser's first id.
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("Version.json", JObject.FromObject(new {
                serialNumber = options.SelectedSids.First(), version = $"{_assetInfo.Major}.{_assetInfo.Minor}"
            })), cancellationToken);

            if(options.PerformanceFiles != null && options.PerformanceFiles.Any()) {
                var targetsProgress = new StepProgressHandler(progress.NextStepProgress("Open Perf ZIPs"), options.PerformanceFiles.Count(), Trace);
                foreach(var file in options.PerformanceFiles) {
                    var fileStep = targetsProgress.NextStep(file);
                    // Checked per file inside the loop, so entries added for earlier files are
                    // already in the manifest when a later missing file throws.
                    if (!File.Exists(file)) {
                        throw new FileNotFoundException(file);
                    }
                    // Archives of the VMAX_1_2 product type are added unopened; all other types
                    // are filtered down to inner zips within the window.
                    if (_assetInfo.ProductType == PowerMaxProductType.VMAX_1_2) {
                        await consumer.Add(MakeManifestEntry<LocalFile>(file, EntryDataTypes.Binary), cancellationToken);
                    } else {
                        var fileProgress = new StepProgressHandler(fileStep.ToProgress(), 2, Trace);
                        var powerMaxPerformanceInformation = await QueryAsync(new PowerMaxPerformanceOptions() {
                            ZipFile = file,
                            SelectedSymIds = options.SelectedSids,
                            PerformanceDuration = options.PerformanceDuration
                        }, fileProgress.NextStepProgress(), cancellationToken);
                        var gatherProgress = new StepProgressHandler(fileProgress.NextStepProgress("Gathering"), powerMaxPerformanceInformation.FileInfos.Count(), Trace);
                        foreach(var zip in powerMaxPerformanceInformation.FileInfos) {
                            // Each inner zip is tested against the same window start,
                            // RangeStartDate, that the query derived from all matching zips in
                            // this archive.
                            await GatherPerFiles(
                                consumer,
                                cancellationToken,
                                zip,
                                powerMaxPerformanceInformation.RangeStartDate,
                                gatherProgress);
                        }
                    }
                }
                targetsProgress.Complete();
            }
            // Added as-is; its existence and content are not checked here, only by the
            // implementation-file query.
            if (options.SelectedImplFile != null) {
                progress.NextStep(Language.Pmax4_GatherAsync_Gathering_Impl);
                await consumer.Add(MakeManifestEntry<LocalFile>(options.SelectedImplFile, EntryDataTypes.Binary), cancellationToken);
            }

            progress.Complete(Language.GatherAsync_Complete);
            Trace.Info($"Configuration&Performance Collected successfully.");

        }

        // Adds the .dcf.gz entries of one extracted inner zip that begin at or after rangeStart.
        // Relies on file.LocalZip having been filled by the performance query.
        private async Task GatherPerFiles(IManifestConsumer consumer, CancellationToken cancellationToken, PowerMaxFileInfo file, DateTime rangeStart, IStepProgressHandler gatherProgress) {
            // A zip whose whole span ends before the window starts is skipped without being
            // opened.
            if(file.End < rangeStart) {
                gatherProgress.NextStep($"{file.FileName} skipped");
                return;
            }
            
            using (var zip = ZipFile.Open(file.LocalZip.LocalFileName, ZipArchiveMode.Read)) {
                var zipGatherProgress = new StepProgressHandler(gatherProgress.NextStepProgress(file.FileName), zip.Entries.Count, Trace);
            foreach (var entry in zip.Entries) {
                    zipGatherProgress.NextStep(entry.Name);
                // Unanchored and case-insensitive: it matches 8 digits, underscore, 4 digits,
                // underscore, 12 digits, then anything up to ".dcf.gz". Entry names that do not
                // match are silently ignored.
                var m = Regex.Match(entry.Name, @"(\d{8})_(\d{4})_(\d{12}).*\.dcf\.gz", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(5));
                if (m.Success) {
                        // The 8 and 4 digit groups are joined and read as yyyyMMddHHmm. For
                        // example, 8 digits giving year, month and day plus "1330" give that day
                        // at 13:30 in the invariant culture.
                        var fileStart = DateTime.ParseExact(m.Groups[1].Value + m.Groups[2].Value, "yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture);
                    // Only the entry's start time is compared; an entry that starts before the
                    // window but runs into it is dropped.
                    if (fileStart >= rangeStart) {
                        Trace.Info("Adding Perf file " + entry.Name + "...");
                        using (var stream = entry.Open()) {
                            // The entry stream is copied into a temp file manifest entry before
                            // the stream is disposed, keeping its .gz name and type.
                            await consumer.Add(await MakeManifestEntry<TempFile>(entry.Name, EntryDataTypes.Gz , stream), cancellationToken);
                        }
                    }
                }
            }
        }
        }

        // Scans one archive's entry names, keeps the valid ones for the selected ids, and derives
        // a window ending at their latest end and at most PerformanceDuration long. Example with a
        // 7-day duration: A spans days 0–10, so end is 10 and start is max(0, 10−7)=3. B spans
        // days 10–20, so end becomes 20 and start stays 3. The final clamp then makes start
        // 20−7=13, and the filter keeps B only.
        public async Task<PowerMaxPerformanceInformation> QueryAsync(PowerMaxPerformanceOptions performanceOptions, IProgress<IProgressDetails> progress, CancellationToken cancellationToken) {
           
            // The sentinels let the first matching entry set both bounds; rangeEnd still at
            // MinValue later means no selected id matched.
            var rangeStart = DateTime.MaxValue;
            var rangeEnd = DateTime.MinValue;
            var zipFiles = new List<PowerMaxFileInfo>();
            var hasValidFiles = false;
            using (var zip = ZipFile.Open(performanceOptions.ZipFile, ZipArchiveMode.Read)) {
                var zipProgress = new StepProgressHandler(progress, zip.Entries.Count, Trace);
                foreach (var entry in zip.Entries) {
                    cancellationToken.ThrowIfCancellationRequested();
                    zipProgress.NextStep(entry.Name);
                    var fi = new PowerMaxFileInfo(entry.Name);
                    if (fi.Valid) {
                        // Set for any valid entry, even one for an unselected id, so the two
                        // errors below can tell "no usable files" apart from "id not present".
                        hasValidFiles = true;
                        if (performanceOptions.SelectedSymIds.Contains(fi.Sid)) {
                            if (fi.End > rangeEnd) {
                                rangeEnd = fi.End;
                            }
                            if (fi.Start < rangeStart) {
                                // Lowers the window start to the later of the entry's start and
                                // its end minus the duration. The running value can only fall.
                                rangeStart = fi.Start < fi.End - performanceOptions.PerformanceDuration ? (fi.End - performanceOptions.PerformanceDuration) : fi.Start;
                            }
                            // This test uses the running start, so the order of the entries
                            // decides what is extracted. The filter after the loop trims the
                            // result against the final start.
                            if (fi.End >= rangeStart && performanceOptions.AreZipFilesRequired ) {
                                // The inner zip is copied to a temp file so GatherPerFiles can
                                // reopen it after this archive is closed.
                                fi.LocalZip = new TempFile(null, entry.Name, EntryDataTypes.Zip);
                                using (var stream = entry.Open()) {
                                    await fi.LocalZip.AddContent(stream);
                                }
                                Trace.Info($"Found perf file {fi.FileName} for SID {fi.Sid} range [{fi.Start}- {fi.End}]");
                                zipFiles.Add(fi);
                            }
                        }
                    }
                }
            }
            if(!hasValidFiles) {
                throw new PowerMaxPerformanceException(string.Format(Language.No_DCF_Zip_Found,SupportLink));
            }
            if (rangeEnd == DateTime.MinValue) {
                throw new PowerMaxPerformanceException(string.Format(Language.SymId_NotFound_InPerfFiles_WithSupportLink, string.Join(",", performanceOptions.SelectedSymIds), SupportLink));
            }
            // Clamps the window to at most PerformanceDuration before the latest end over all
            // matching entries.
            if (rangeStart < rangeEnd - performanceOptions.PerformanceDuration) {
                rangeStart = rangeEnd - performanceOptions.PerformanceDuration;
            }
            // Strictly later than the start, so a zip ending exactly at the window start is
            // dropped.
            zipFiles = zipFiles.Where(r => r.End > rangeStart).ToList();
            Trace.Info($"Performance Range set from {rangeStart} to {rangeEnd}");
            return new PowerMaxPerformanceInformation() { FileInfos = zipFiles, RangeStartDate = rangeStart, RangeEndDate = rangeEnd };
        }

        // Returns true only when the selected id text occurs in the file after its first 10 bytes;
        // a valid file that never mentions it gives false.
        public async Task<bool> QueryAsync(PowerMaxImplFileOptions implFileInformation,IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            bool symIdFound = false;
            Enforce.NotNull(implFileInformation, nameof(implFileInformation));
            Enforce.NotNullOrWhitespace(implFileInformation.ImplFilePath, nameof(implFileInformation.ImplFilePath));
            Enforce.NotNullOrWhitespace(implFileInformation.SelectedSymId, nameof(implFileInformation.SelectedSymId));

            if (!File.Exists(implFileInformation.ImplFilePath))
            {
                throw new FileNotFoundException(implFileInformation.ImplFilePath);
            }

            try
            {
                // A name failing the validator throws inside the try, so it is logged and rethrown
                // unchanged.
                if (!FileNameValidator.ValidateImplFileName(Path.GetFileName(implFileInformation.ImplFilePath)))
                {
                    throw new PowerMaxImplException("The file name must match the pattern '*impl*.bin'.");
                }

                byte[] buffer = new byte[10];
                using (var fs = new FileStream(implFileInformation.ImplFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 4096, useAsync: true))
                {
                    // The first read must fill all 10 bytes; otherwise the parser exception below
                    // is wrapped as a parsing error by the general catch.
                    int bytesRead = await fs.ReadAsync(buffer, 0, buffer.Length, cancellationToken);

                    if (bytesRead != buffer.Length)
                    {
                        throw new PowerMaxParserException("File Size is not sufficient.");
                    }
                    string firstBytes = Encoding.ASCII.GetString(buffer);

                    // "IMPL" may appear anywhere in the first 10 ASCII-decoded bytes, not only at
                    // offset 0.
                    if (!firstBytes.Contains("IMPL"))
                    {
                        throw new PowerMaxImplException("File does not contains IMPL header.");
                    }

                    // The scan continues from byte 10, in chunks of up to 65535 bytes, each
                    // decoded as UTF-8 on its own.
                    buffer = new byte[65535];

                    // Read the file in chunks
                    string tail = string.Empty;
                    while ((bytesRead = await fs.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        string chunk = tail + Encoding.UTF8.GetString(buffer, 0, bytesRead);

                        // Check if the chunk contains the string
                        if (chunk.Contains(implFileInformation.SelectedSymId))
                        {
                            symIdFound = true;
                            break;
                        }
                        tail = chunk.Substring(Math.Max(0, chunk.Length - (implFileInformation.SelectedSymId.Length - 1)));
                    }
                }

            }
            catch (PowerMaxImplException ex)
            {
                Trace.Error("Exception occured when reading impl file", ex);
                throw;
            }
            catch (Exception ex)
            {
                throw new PowerMaxImplException(string.Format(Language.Impl_Parsing_Error, implFileInformation.ImplFilePath), ex);
            }

            return symIdFound;
        }
    }
}
