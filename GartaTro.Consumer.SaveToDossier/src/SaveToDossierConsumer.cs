/*
 * Writes the XML entries of a manifest to a dossier file at a given path. The base commit override
 * builds commit options from the configuration and hands them to the options overload. That
 * overload resolves the path, creates the parent folder, writes the warnings file, then streams
 * each XML entry through one shared serializer while reporting step progress.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.ManifestConsumer;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Consumer.Dossier.Shared;
using GartaTro.Consumer.SaveToDossier.Config;
using GartaTro.Consumer.SaveToDossier.Resources;

namespace GartaTro.Consumer.SaveToDossier
{
    /// <summary>
    /// The contract strings name the config and commit-options types by assembly-qualified name, so
    /// they must match these classes' namespaces and assembly.
    /// </summary>
    [AdaptorConfig("SAVETODOSSIER", "GartaTro.Consumer.SaveToDossier", "GartaTro Consumer implementation for SaveToDossier",
   AdaptorFlag.Default,
   null,
   jsonContracts: "{'ConfigType':'GartaTro.Consumer.SaveToDossier.Config.SaveToDossierConfig, GartaTro.Consumer.SaveToDossier, Version=1.0.0.0', \r\n" +
   "                           'CommitOptionsType': 'GartaTro.Consumer.SaveToDossier.Config.SaveToDossierCommitOptions, GartaTro.Consumer.SaveToDossier, Version=1.0.0.0'\r\n" +
   "                          }")]
    public class SaveToDossierConsumer : ManifestConsumerBase
    {
        private readonly SaveToDossierConfig _config;
        private readonly DossierFileSerializer _dossierFileSerializer;

        public SaveToDossierConsumer(IManifestConsumerTypeInformation consumerType, 
            SaveToDossierConfig config)
            : base(consumerType, null)
        {
            // A null config falls back to the default, whose path is the current directory when
            // the consumer is built.
            _config = config ?? new SaveToDossierConfig();
            _dossierFileSerializer = new DossierFileSerializer();

        }

        /// <summary>
        /// Copies the configured path into fresh options so both commit paths share one
        /// implementation.
        /// </summary>
        public override Task CommitAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken = default)
        {
            var options = new SaveToDossierCommitOptions {Path = _config.Path};
            return CommitAsync(options, progress, cancellationToken, pauseToken);
        }

        public async Task CommitAsync(SaveToDossierCommitOptions commitOptions, IProgress<IProgressDetails > progress, CancellationToken cancellationToken, PauseToken pauseToken = default)
        {
            // Falls back to the configured path when the options, or their path, are null.
            var filepath = commitOptions?.Path ?? _config.Path;

            // Step total is the manifest count plus one for the folder step; three entries give
            // four steps.
            var commitProgress = new StepProgressHandler(progress, (int)Manifest.Count + 1, Trace);
            commitProgress.NextStep($"Creating folder {filepath}...");
            // Only the parent is created: "out\dossier.xml" yields "out", while a root or bare
            // name gives null or empty and skips creation.
            var folder = System.IO.Path.GetDirectoryName(filepath);
            if (!string.IsNullOrWhiteSpace(folder))
            {
                System.IO.Directory.CreateDirectory(folder);
            }

            // Awaited so the warnings file exists before any entry is written.
            await SaveWarningsFile(cancellationToken);

            // Lower-casing makes the match case-insensitive, so "XML" entries count too, while all
            // other types are skipped.
            foreach (var entry in Manifest.Entries.Where(e => e.FileType.ToLower() == "xml"))
            {
                commitProgress.NextStep($"Saving {entry.Name}...");
                using (var contentStream = await entry.GetContentAsStreamAsync())
                {
                    // Each matching entry is written to the same file path. The caller's token is
                    // passed on here.
                    await _dossierFileSerializer.SerializeToStreamAsync(filepath, contentStream, cancellationToken);
                }
            }

            // Closes out the progress handler after the last entry.
            commitProgress.Complete();
        }      
    }
}
