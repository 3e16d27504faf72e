/*
 * The support bundle asset type; SeltaRio's SupportBundleConfirmationService runs it with a
 * SupportBundleConfig. It gathers the collector's own files for support, each group newest
 * first and only files changed within CollectionTimespan, up to the group's size limit and the
 * bundle's MaxTotalSize:
 *   Logs/      the *.log files in the folders of the session's log files (the current log files
 *              themselves go into every consumer through the session already),
 *   Temp/      the manifest entries' temp files (ManifestEntry.TempFile.*.tmp in the temp folder),
 *   Siokits/   *.siokit packages in the program's folder and the working folder (where the
 *              save-as-SIOKIT step writes them by default),
 *   Warnings/  the Warnings_*.json files the consumers save in the working folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.SupportBundle
{
    [AdaptorConfig("SupportBundle", "SupportBundle", "Collector support bundle: the collector's logs, temp files, SIOKIT and warning files",
        AdaptorFlag.None, null,
        "{'ConfigClass':'GartaTro.AssetType.SupportBundle.SupportBundleConfig, GartaTro.AssetType.SupportBundle, Version=1.0.0.0', 'GatherTypes':[{'GatherType':'config', 'OptionsClass': null}]}")]
    public class SupportBundleAdaptor : AssetAdaptorBase
    {
        private readonly SupportBundleConfig _config;
        private long _totalSize;

        public SupportBundleAdaptor(IAssetTypeInformation assetType, SupportBundleConfig config) : base(assetType, null)
        {
            Enforce.NotNull(config, "config");
            _config = config;
        }

        protected override Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            progress?.Report(new ProgressDetails("Support bundle ready", 100));
            return Task.FromResult(JObject.FromObject(_config));
        }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var progress = new StepProgressHandler(progressReport, 4, Trace);
            var currentLogs = Session?.Log?.LogFiles ?? new string[0];
            var workingFolders = new[] { AppDomain.CurrentDomain.BaseDirectory, Directory.GetCurrentDirectory() };
            _totalSize = 0;

            progress.NextStep("Collecting logs...");
            await AddFiles(consumer, "Logs", currentLogs.Select(Path.GetDirectoryName), "*.log", _config.MaxTotalLogsSize,
                cancellationToken, currentLogs.Select(Path.GetFullPath));
            progress.NextStep("Collecting temp files...");
            await AddFiles(consumer, "Temp", new[] { Path.GetTempPath() }, "ManifestEntry.TempFile.*.tmp", _config.MaxTotalTempFilesSize, cancellationToken);
            progress.NextStep("Collecting SIOKIT files...");
            await AddFiles(consumer, "Siokits", workingFolders, "*.siokit", _config.MaxTotalSiokitsSize, cancellationToken);
            progress.NextStep("Collecting warning files...");
            await AddFiles(consumer, "Warnings", workingFolders, "Warnings_*.json", _config.MaxTotalWarnFileSize, cancellationToken);
            progress.Complete("Support bundle collected");
        }

        /// <summary>
        /// Newest first; a file that would pass the group's or the bundle's limit is skipped and
        /// smaller older ones may still follow.
        /// </summary>
        private async Task AddFiles(IManifestConsumer consumer, string targetFolder, IEnumerable<string> folders, string pattern, long maxGroupSize,
            CancellationToken cancellationToken, IEnumerable<string> exclude = null)
        {
            var since = DateTime.UtcNow - _config.CollectionTimespan;
            var excluded = new HashSet<string>(exclude ?? Enumerable.Empty<string>());
            var files = folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f))
                .Select(Path.GetFullPath).Distinct()
                .SelectMany(f => new DirectoryInfo(f).GetFiles(pattern, SearchOption.TopDirectoryOnly))
                .Where(f => f.LastWriteTimeUtc >= since && !excluded.Contains(f.FullName))
                .OrderByDescending(f => f.LastWriteTimeUtc);

            long groupSize = 0;
            foreach (var file in files)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (groupSize + file.Length > maxGroupSize || _totalSize + file.Length > _config.MaxTotalSize)
                {
                    Trace.Info($"Support bundle: {file.FullName} left out, over the size limit");
                    continue;
                }

                var entry = new LocalFile(this, file.FullName, EntryDataTypes.Binary) { TargetFolder = targetFolder };
                await consumer.Add(entry, cancellationToken);
                groupSize += file.Length;
                _totalSize += file.Length;
            }
        }
    }
}
