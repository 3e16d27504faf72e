/*
 * Gathers manifest entries into a Siokit manifest and, on commit, uploads that manifest through an
 * uploader web service. Both constructors pass the configuration through ParseConfig, which fills
 * missing values from the session configuration, and then build the manifest, setting its asset
 * type when the configuration already has one. OnItemAddedCallback receives each entry, skips null
 * entries and, if configured, entries without a source instance, and takes the asset type from the
 * first entry that carries one. CommitAsync adds a manifest.json entry, requires an asset type by
 * then, and hands the manifest, credentials and progress reporting to UploaderWebService.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.ManifestConsumer;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Siokit.Common;
using SiokitCommon = GartaTro.Collector.Siokit.Common.SiokitCommon;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Consumer.Uploader
{
    /// <summary>
    /// Registers the consumer under the id "Output.Upload.1" and names UploaderConfig as the type
    /// its JSON configuration binds to.
    /// </summary>
    [AdaptorConfig(
        "Output.Upload.1", "Upload", "Upload Manifest entries",
        jsonContracts: "{\'ConfigType\':\'GartaTro.Consumer.Uploader.UploaderConfig, GartaTro.Consumer.Uploader, Version=1.0.0.0\'}")]
    public class Uploader : ManifestConsumerBase
    {
        private readonly UploaderConfig _config;
        private readonly IUploaderServiceClientApi _customWebClient;
        private readonly SiokitCommon.SiokitManifest _manifest;

        /// <summary>
        /// The caller supplies the service client, and it must not be null; the other constructor
        /// builds a real UploaderServiceClient instead.
        /// </summary>
        public Uploader(IManifestConsumerTypeInformation consumerType, UploaderConfig consumerConfig, IUploaderServiceClientApi customClientApiHandler)
            : base(consumerType, null)
        {
            Enforce.NotNull(customClientApiHandler, nameof(customClientApiHandler));

            _config = ParseConfig(consumerConfig);
            _customWebClient = customClientApiHandler;
            _manifest = new SiokitCommon.SiokitManifest(Trace, Session.ExecutionContext);
            if (_config.AssetType != null)
            {
                _manifest.SetAssetType(_config.AssetType);
            }
        }

        /// <summary>
        /// The UploaderServiceClient constructor rejects a null or blank BaseUrl, so ParseConfig
        /// must leave one in place or construction throws.
        /// </summary>
        public Uploader(IManifestConsumerTypeInformation consumerType, UploaderConfig consumerConfig) : base(consumerType, null)
        {
            _config = ParseConfig(consumerConfig);

            // Note: Here's where you supply the actual runtime client instead of a mock 
            _customWebClient = new UploaderServiceClient(_config, Trace);
            _manifest = new SiokitCommon.SiokitManifest(Trace, Session.ExecutionContext);
            if (_config.AssetType != null)
            {
                _manifest.SetAssetType(_config.AssetType);
            }
        }

        /// <summary>
        /// Each of BaseUrl, CollectorId and PrivateB64PemRsaKey is filled only when it is null, so
        /// explicit values, including empty strings, are kept. A non-null argument is changed in
        /// place and returned, so the caller's object sees the defaults too.
        /// </summary>
        private UploaderConfig ParseConfig(UploaderConfig consumerConfig)
        {
            UploaderConfig config = consumerConfig ?? new UploaderConfig();

            if (config.BaseUrl == null)
            {
                config.BaseUrl = Session.Config.UploaderWebServiceUrl;
            }

            if (config.CollectorId == null)
            {
                config.CollectorId = Session.Config.CollectorId;
            }

            if (config.PrivateB64PemRsaKey == null)
            {
                // The client key is exposed only inside the callback; its text is UTF-8 encoded
                // and then Base64 encoded before it is stored.
                Encryption.HandleSecureString(
                    Session.Config.ClientKey,
                    (key) =>
                    {
                        config.PrivateB64PemRsaKey = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(key));
                    });
            }

            return config;
        }

        protected override async Task OnItemAddedCallback(IManifestEntryConsumable entry, CancellationToken cancellationToken)
        {
            if (entry == null)
            {
                return;
            }

            if (_config.IgnoreDefaultFiles && entry.SourceInstance == null)
            {
                // Ignore entries from files produced by the Collector infrastructure.
                return;
            }

            // Cancellation is checked before the entry is added, so an entry that arrives after
            // cancellation is not added and the caller gets OperationCanceledException.
            if (cancellationToken.IsCancellationRequested)
            {
                Trace.Info("Commit Cancellation requested.");
                throw new OperationCanceledException();
            }

            // Once the asset type is set here, later entries leave it unchanged, even when they
            // carry a different asset type.
            if (_config.AssetType == null)
            {
                // Poll the AssetType of the files being uploaded and use the first we find for all the files to upload for the whole manifest.
                if (entry.SourceInstance?.AssetType != null)
                {
                    _config.AssetType = entry.SourceInstance.AssetTypeId;
                    _manifest.SetAssetType(_config.AssetType);
                }
            }

            await _manifest.AddManifestEntryToManifestAsync(entry);
        }

        public override async Task CommitAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            try
            {
                // manifest.json is built as JSON from CollectionInfo() and added like any other
                // entry before the asset type check.
                MemoryBlob collectionInfoItem = new MemoryBlob(null, "manifest.json", EntryDataTypes.Json);
                await collectionInfoItem.AddContent(JObject.FromObject(CollectionInfo()));
                await Add(collectionInfoItem, cancellationToken);

                // The asset type must have come from the configuration or from an entry by now;
                // this exception is caught below and wrapped as "Upload Commit failed".
                if (_config.AssetType == null)
                {
                    throw new InvalidOperationException("No files to upload, or none of the items is associated to an Asset Type.");
                }

                var webservice = new UploaderWebService(Trace, Session.ExecutionContext, _customWebClient);

                // A null progress simply drops the percentages.
                webservice.OnProgress += (double percentComplete) =>
                {
                    progress?.Report(new ProgressDetails("Uploading...", percentComplete));
                };

                await webservice.UploadAsync(_config.ProjectName, _config.CollectorId, _config.PrivateB64PemRsaKey, _manifest, pauseToken, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged so callers can tell it apart from failures;
                // every other exception is logged and wrapped in an InvalidOperationException.
                Trace.Info("SIOKIT commit cancelled.");
                throw;
            }
            catch (Exception e)
            {
                Trace.Error("Upload Failed", e);
                throw new InvalidOperationException("Upload Commit failed", e);
            }

        }
    }
}
