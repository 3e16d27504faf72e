using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Dossier.Config;
using GartaTro.AssetType.Dossier.Helpers;
using GartaTro.AssetType.Dossier.Models;
using GartaTro.AssetType.Dossier.Resources;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Dossier {

    /// <summary>
    /// Collector adaptor for Dossier.
    /// Traverses the configured paths and saves the resulting document.
    /// </summary>
    [AdaptorConfig("DOSSIER", "GartaTro.AssetType.Dossier", "GartaTro Collector asset type collector implementation for Dossier", default(AdaptorFlag), null,
        @"{'ConfigClass':'GartaTro.AssetType.Dossier.Config.DossierConfig, GartaTro.AssetType.Dossier, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'configAndPerformance', 'OptionsClass':'GartaTro.AssetType.Dossier.Config.DossierGatherOptions, GartaTro.AssetType.Dossier, Version=1.0.0.0'},
                        {'GatherType':'config', 'OptionsClass': null}
                       ]
                      }")]
    public class DossierAdaptor : AssetAdaptorBase {

        private readonly DossierConfig _config;
        private IDossierConnector _connection;
        private readonly string _collectorVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="DossierAdaptor"/> class.
        /// </summary>
        /// <param name="assetType">The information about type that this adaptor is supposed to collect. It can be used to gain access to
        /// collection context, session etc.</param>
        /// <param name="config">The configuration used for this instance of the adaptor.</param>
        public DossierAdaptor(IAssetTypeInformation assetType, DossierConfig config)
            : this(assetType, config, null) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DossierAdaptor"/> class.
        /// </summary>
        /// <param name="assetType">The information about type that this adaptor is supposed to collect. It can be used to gain access to
        /// collection context, session etc.</param>
        /// <param name="config">The configuration used for this instance of the adaptor.</param>
        /// <param name="connector">The <see cref="IDossierConnector"/> implementation to use.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">MaximumConcurrentThreads</exception>
        public DossierAdaptor(IAssetTypeInformation assetType, DossierConfig config, IDossierConnector connector)
            : base(assetType) {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNull(config.Paths, nameof(config.Paths));
            // Falls back to "1.0" when there is no session or execution context; the connector
            // receives this value.
            _collectorVersion = Session?.ExecutionContext?.Collector ?? "1.0";

            // The default handler only traces, so GatherAsync can always call OnPathsUpdate
            // without a null check. This assigns to the caller's config object, not a copy.
            if (config.OnPathsUpdate == null) {
                config.OnPathsUpdate = pathCollection => {
                    Trace.Debug("Received update " + pathCollection.Path);
                };
            }

            _config = config;

            //The number of threads defaults to 6 times the number of processors, kept between 8 and 64.
            //User specified overrides must lie within these limits.
            if (_config.MaxConcurrentThreads == 0) {
                // Zero means "use the default", which is six threads per processor kept between 8
                // and 64. One processor gives 6, raised to 8; four give 24; sixteen give 96,
                // lowered to 64.
                _config.MaxConcurrentThreads = Math.Min(64, Math.Max(8, Environment.ProcessorCount * 6));
            } else if (_config.MaxConcurrentThreads > 64 || _config.MaxConcurrentThreads < 8) {
                throw new ArgumentOutOfRangeException(nameof(_config.MaxConcurrentThreads));
            }

            TargetFolder = "Collection";
            // A supplied connector is used as given. Otherwise one is built from the trace, config
            // and collector version.
            _connection = connector ?? new DossierConnector(Trace, config, _collectorVersion);

            Trace.Debug("New instance of DossierAdaptor created.");
        }

        /// <summary>
        /// Overridden method to complete initialization.
        /// </summary>
        /// <param name="progress">The progress handler to be notified of adaptor progress.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> which can be used to cancel initialization.</param>
        /// <returns>Session parameters (if any) that needs to be persisted in session have to be returned as <see cref="JObject"/>.</returns>
        protected override Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken) {
            Trace.Debug("Initializing Dossier Adaptor...");

            if (_connection == null) {
                _connection = new DossierConnector(Trace, _config, _collectorVersion);
            }

            var sessionParameters = new DossierInformation {
                NumberOfThreads = _config.MaxConcurrentThreads,
                BufferSize = _config.FileBytesToBeRead,
                PerCmp = _config.PercentageOfFilesToTestForCompression,
                Dedup = _config.TestForDedup,

                // Sanitize data and do not persist username and password in session
                Paths = _config.Paths.Select(p =>
                    new BasicPathInfo {
                        Path = p.Path,
                        HasCredentials = !string.IsNullOrWhiteSpace(p.Username)
                    })
            };

            Trace.Debug("Dossier Adaptor is initialized.");
            if (progress != null) {
                progress.Report(new ProgressDetails(Language.InitializationCallback_Connected, 100));
            }

            // The serialized session keeps thread count, buffer size, compression sampling, dedup
            // flag and bare paths, and never the credentials.
            return Task.FromResult(JObject.FromObject(sessionParameters));
        }

        /// <summary>
        /// Traverse the configured paths and save the result to specified manifest collection.
        /// </summary>
        /// <param name="consumer">The manifest collection to save data to.</param>
        /// <param name="progressReport">The progress handler to be notified of gather progress.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> which can be used to cancel the asset type data collection.</param>
        /// <returns></returns>
        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken) {
            Trace.Info("Collecting Configuration...");

            // Three steps: initialization, traversal, then completion.
            var progress = new StepProgressHandler(progressReport, 3, Trace);

            await Initialize(progress.NextStepProgress(), cancellationToken);

            progress.NextStep(Language.GatherAsync_Gathering_Version);
            
            // The timing covers both traversal and XML serialization, not the manifest write.
            var sw = Stopwatch.StartNew();
            var valdafen = await _connection.TraverseLegacy(pathCollection => {
                _config.OnPathsUpdate(pathCollection);
            }, warning => {
                OnWarning(warning);
            }, cancellationToken);

            var xmlString = _connection.SerializeValdaFenDocument(valdafen);
            sw.Stop();
            var ts = sw.Elapsed;
            // Milliseconds / 10 gives hundredths, so 1 h 2 min 3.456 s prints as "01:02:03.45".
            var elapsedTime = $"{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}.{ts.Milliseconds / 10:00}";
            Trace.Info($"Stopwatch TraversePaths DossierLegacy: {elapsedTime}");

            // The serialized document becomes one XML manifest entry named "dossier.xml".
            await consumer.Add(await MakeManifestEntry<TempFile>("dossier.xml", EntryDataTypes.Xml, xmlString), cancellationToken);

            progress.Complete(Language.GatherAsync_Complete);

            Trace.Info("Configuration Collected successfully.");
        }

        private void OnWarning(AssetAdaptorCollectionWarning warning) {
            // Update AssetAdaptorBase Warning objects
            AddWarning(warning.Code, warning.Title, warning.Severity, warning.Message, warning.Details.FirstOrDefault()?.AffectedEntity, warning.KbArticleEndpoint);
        }
    }
}
