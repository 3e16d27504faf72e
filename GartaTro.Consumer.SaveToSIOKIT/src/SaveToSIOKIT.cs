/*
 * A consumer that writes the manifest entries as one encrypted .siokit package through
 * GartaTro.Collector.Siokit.Common's SiokitWriter, the same package the upload consumer sends,
 * keyed with the collector id and the SIOKIT public key (Iokit2Key) of the session's
 * configuration. SeltaRio's packaging, Kubernetes and SQL Server steps use it.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Next.ManifestConsumer;
using GartaTro.Collector.Siokit.Common.Implementation;
using Newtonsoft.Json.Linq;
using SiokitCommon = GartaTro.Collector.Siokit.Common.SiokitCommon;

namespace GartaTro.Consumer.SaveToSIOKIT
{
    [AdaptorConfig("Output.SaveToSIOKIT.1", "SaveToSIOKIT", "Save Manifest entries to a SIOKIT package in local Filesystem",
        jsonContracts: "{'ConfigType':'GartaTro.Consumer.SaveToSIOKIT.SaveToSIOKITConfig, GartaTro.Consumer.SaveToSIOKIT, Version=1.0.0.0', 'CommitOptionsType':'GartaTro.Consumer.SaveToSIOKIT.SaveToSIOKITCommitOptions, GartaTro.Consumer.SaveToSIOKIT, Version=1.0.0.0'}")]
    public class SaveToSIOKIT : ManifestConsumerBase
    {
        private readonly SiokitCommon.SiokitManifest _manifest;
        private string _assetType;

        public SaveToSIOKIT(IManifestConsumerTypeInformation consumerType, SaveToSIOKITConfig consumerConfig) : base(consumerType, null)
        {
            _manifest = new SiokitCommon.SiokitManifest(Trace, Session.ExecutionContext);
        }

        protected override async Task OnItemAddedCallback(IManifestEntryConsumable entry, CancellationToken cancellationToken)
        {
            if (entry == null)
            {
                return;
            }

            cancellationToken.ThrowIfCancellationRequested();

            // As in the upload consumer: the first entry that carries an asset type sets it for
            // the whole package.
            if (_assetType == null && entry.SourceInstance?.AssetType != null)
            {
                _assetType = entry.SourceInstance.AssetTypeId;
                _manifest.SetAssetType(_assetType);
            }

            await _manifest.AddManifestEntryToManifestAsync(entry);
        }

        /// <summary>
        /// Adds manifest.json (the collection information) as a final entry, then writes
        /// {Path}/{FileName}.
        /// </summary>
        public async Task CommitAsync(SaveToSIOKITCommitOptions options, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            Enforce.NotNull(options, nameof(options));

            var collectionInfoItem = new MemoryBlob(null, "manifest.json", EntryDataTypes.Json);
            await collectionInfoItem.AddContent(JObject.FromObject(CollectionInfo()));
            await Add(collectionInfoItem, cancellationToken);

            if (_assetType == null)
            {
                throw new InvalidOperationException("No files to save, or none of the items is associated to an Asset Type.");
            }

            string publicKey = null;
            Encryption.HandleSecureString(Session.Config.Iokit2Key, key =>
            {
                publicKey = key == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(key));
            });
            if (publicKey == null)
            {
                throw new InvalidOperationException("The collector configuration holds no SIOKIT key (Iokit2Key).");
            }

            var path = string.IsNullOrEmpty(options.Path) ? Directory.GetCurrentDirectory() : options.Path;
            Directory.CreateDirectory(path);
            var fileName = Path.Combine(path, options.FileName);

            var writer = new SiokitWriter(Trace, Session.Feature);
            writer.OnProgress += percent => progress?.Report(new ProgressDetails("Saving SIOKIT...", percent));

            try
            {
                using (var output = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    await writer.WriteToStreamAsync(Session.Config.CollectorId, publicKey, _manifest, output, cancellationToken);
                }
            }
            catch
            {
                // A cancelled or failed write leaves no half-written package behind.
                File.Delete(fileName);
                throw;
            }

            progress?.Report(new ProgressDetails("SIOKIT saved.", 100));
        }
    }
}
