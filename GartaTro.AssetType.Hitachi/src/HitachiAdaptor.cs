/*
 * Hitachi asset type over a folder of files exported from the array (no device connection). The
 * valid files are the folder's .csv, .zip and .tgz exports and, with performance, those of its
 * "*LDEVEachOfCU_dat" performance folders (the folder layout the file-selection screens check).
 * The query lists them; the config gather adds each one to the manifest unchanged.
 */
using GartaTro.AssetType.Hitachi.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Hitachi
{
    [AdaptorConfig("HITACHI", "Hitachi", "Hitachi Collector",
        gatherTypes: @"{'ConfigClass':'GartaTro.AssetType.Hitachi.Config.HitachiConfig, GartaTro.AssetType.Hitachi',
                       'GatherTypes':[ {'GatherType':'config', 'OptionsClass':null} ],
                       'QueryTypes':[ {'QueryType':'info', 'OptionsClass':null, 'ResultClass':'GartaTro.AssetType.Hitachi.Config.HitachiInformation, GartaTro.AssetType.Hitachi'} ]
                      }")]
    public class HitachiAdaptor : AssetAdaptorBase
    {
        private static readonly string[] FileTypes = { ".csv", ".zip", ".tgz" };
        private const string PerformanceFolderPattern = "*LDEVEachOfCU_dat";

        private readonly HitachiConfig _config;

        public HitachiAdaptor(IAssetTypeInformation assetType, HitachiConfig configuration) : base(assetType)
        {
            Enforce.NotNull(configuration, nameof(configuration));
            Enforce.NotNullOrWhitespace(configuration.TargetFolderPath, nameof(configuration.TargetFolderPath));
            _config = configuration;
            TargetFolder = "Collection";
        }

        private IEnumerable<string> ExportFiles(string folder) =>
            Directory.GetFiles(folder).Where(f => FileTypes.Contains(Path.GetExtension(f).ToLowerInvariant()));

        private IEnumerable<string> PerformanceFolders() =>
            _config.IsWithPerformance ? Directory.GetDirectories(_config.TargetFolderPath, PerformanceFolderPattern) : Array.Empty<string>();

        public Task<HitachiInformation> QueryAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var files = ExportFiles(_config.TargetFolderPath).Concat(PerformanceFolders().SelectMany(ExportFiles));
            return Task.FromResult(new HitachiInformation { ValidFiles = files.ToArray() });
        }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var files = (await QueryAsync(progressReport, cancellationToken)).ValidFiles;
            var progress = new StepProgressHandler(progressReport, Math.Max(1, files.Length), Trace);
            foreach (var file in files)
            {
                progress.NextStep(Path.GetFileName(file));
                var entry = MakeManifestEntry<LocalFile>(file, EntryDataTypes.Binary);
                // Performance files keep their folder, so equal names in two folders stay apart.
                var folder = Path.GetDirectoryName(file);
                if (Path.GetFullPath(folder) != Path.GetFullPath(_config.TargetFolderPath))
                    entry.TargetFolder = $"{TargetFolder}/{Path.GetFileName(folder)}";
                await consumer.Add(entry, cancellationToken);
            }
            progress.Complete();
        }
    }
}
