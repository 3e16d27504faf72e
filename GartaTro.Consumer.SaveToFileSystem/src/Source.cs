/*
 * Registers a manifest consumer type whose consumers write manifest entries to a local directory.
 * MakeAsync checks the config object, builds a SaveToFilesystemConsumer and initializes it before
 * returning it. On commit, the consumer adds a manifest.json entry describing the collection,
 * creates the destination folder, then saves each entry under a subfolder named after its source
 * instance id. Progress is reported as one step for creating the folder plus one step per entry.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Next.ManifestConsumer;
using GartaTro.Consumer.SaveToFileSystem.Config;
using GartaTro.Consumer.SaveToFileSystem.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.Consumer.SaveToFileSystem
{
    public class SaveToFileSystem : ManifestConsumerTypeBase
    {
        private const string ConsumerId = "GartaTro.Consumer.SaveToFileSystem";
        private const string ConsumerName = "SaveToFilesystem";

        public SaveToFileSystem(ICollectorSessionInformation session)
            : base(session, ConsumerId, ConsumerName, "Save Manifest entries to Local Filesystem", null, ManifestConsumerTypeAccessibility.Enabled,
                new ManifestConsumerTypeSchema { ConfigType = typeof(SaveToFilesystemConfig), CommitOptionsType = typeof(SaveToFilesystemCommitOptions) })
        {
        }

        public override async Task<IManifestConsumer> MakeAsync<TConfig>(
            TConfig config,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            // A null config is let through, and only a non-null object of another type is
            // rejected. The consumer then falls back to a default config.
            if (config is SaveToFilesystemConfig == false && config != null)
                throw new InvalidOperationException(string.Format(Language.SaveToFileSystem_MakeAsync_Invalid_configuration_object_of_type, typeof(TConfig)));

            var consumer = new SaveToFilesystemConsumer(this, config as SaveToFilesystemConfig);
            // The consumer is returned only after Initialize has completed.
            await consumer.Initialize(progress, cancellationToken);
            return consumer;
        }
    }

    [AdaptorConfig("GartaTro.Consumer.SaveToFileSystem", "SaveToFilesystem", "Save Manifest entries to Local Filesystem",
      AdaptorFlag.Default, null, @"{'ConfigType':'GartaTro.Consumer.SaveToFileSystem.Config.SaveToFilesystemConfig, GartaTro.Consumer.SaveToFileSystem, Version=1.0.0.0', 
                       'CommitOptionsType': 'GartaTro.Consumer.SaveToFileSystem.Config.SaveToFilesystemCommitOptions, GartaTro.Consumer.SaveToFileSystem, Version=1.0.0.0'
                      }")]
    public class SaveToFilesystemConsumer : ManifestConsumerBase
    {
        readonly SaveToFilesystemConfig _config;

        public SaveToFilesystemConsumer(IManifestConsumerType consumerType, SaveToFilesystemConfig consumerConfig) : base(consumerType, null)
        {
            // A default config takes the current working directory at the moment the consumer is
            // constructed.
            _config = consumerConfig ?? new SaveToFilesystemConfig();
        }

        /// <summary>
        /// Save to Filesystem using the configured path
        /// </summary>
        public override Task CommitAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            // The parameterless commit is the options overload with the configured path.
            return CommitAsync(new SaveToFilesystemCommitOptions { Path = _config.Path }, progress, cancellationToken, pauseToken);
        }

        /// <summary>
        /// Save to Filesystem using the optionally specified path
        /// </summary>
        public async Task CommitAsync(SaveToFilesystemCommitOptions options, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            MemoryBlob collectionInfoItem = new MemoryBlob(null, "manifest.json", EntryDataTypes.Json);

            await collectionInfoItem.AddContent(JObject.FromObject(CollectionInfo()));
            // The collection-info blob is added before the save loop runs, so it is written out
            // alongside the other entries.
            await Add(collectionInfoItem, cancellationToken);

            // The options path wins. If options is null, or its Path is null, the configured path
            // is used.
            var finalDestination = options?.Path ?? _config.Path;

            // The step count is the manifest count plus one extra step for folder creation. For
            // example, 3 entries give 4 steps.
            var commitProgress = new StepProgressHandler(progress, (int)base.Manifest.Count + 1, Trace);
            commitProgress.NextStep(string.Format(Language.SaveToFilesystemConsumer_CommitAsync_Creating_folder, finalDestination));

            // CreateDirectory creates any missing parent folders and does nothing if the folder
            // already exists.
            Directory.CreateDirectory(finalDestination);
            foreach (var item in Manifest.Entries)
            {
                commitProgress.NextStep(string.Format(Language.SaveToFilesystemConsumer_CommitAsync_Saving, item.Name));
                // An entry without a source instance combines with an empty string, so it lands
                // directly in finalDestination. Otherwise "out" plus "abc" gives "out/abc".
                var partialPath = Path.Combine(finalDestination, item.SourceInstance?.InstanceId ?? string.Empty);
                // Existing files with the same path are replaced.
                await item.SaveAs(Path.Combine(partialPath, item.Name), cancellationToken, SaveOption.Overwrite);
            }
            commitProgress.Complete();
        }
    }
}
