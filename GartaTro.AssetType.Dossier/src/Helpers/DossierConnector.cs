/*
 * Drives a TargetPathManager to scan the configured paths, returns the ValdafenFDocumentType it
 * builds, and can serialize that document to an XML string. TraverseLegacy keeps the caller's
 * progress callback, warning callback and cancellation token in fields. It hands the manager three
 * private delegates, runs the blocking Scan on a thread-pool task, then asks the manager for the
 * document. OnProgress and OnWarning pass manager events on to the stored callbacks and drop them
 * once cancellation is requested. OnProgress also converts the manager's completion status into a
 * PathCollectionStatus. Because each TraverseLegacy call resets these fields, the delegates always
 * report to the callbacks of the latest call.
 */
using GartaTro.AssetType.Dossier.Config;
using GartaTro.AssetType.Dossier.Models;
using GartaTro.AssetType.Dossier.Orchestrator.Models;

using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.AssetType;

using DossierModels = GartaTro.AssetType.Dossier.Orchestrator.Models;
using System;
using System.Threading;
using System.Xml.Serialization;

using System.Threading.Tasks;
using Conc = System.Collections.Concurrent;
using System.Linq;
using Resources = GartaTro.AssetType.Dossier.Orchestrator.Resources;
using GartaTro.Assettype.Dossier.Orchestrator.Collecting;

namespace GartaTro.AssetType.Dossier.Helpers
{
    internal class DossierConnector : IDossierConnector
    {

        private readonly DossierConfig _config;
        /// <summary>
        /// Set by TraverseLegacy and checked by OnProgress and OnWarning before they pass anything
        /// on.
        /// </summary>
        private CancellationToken _cancellationToken;

        private Action<DossierCallbackAction> _onProgress;
        private Action<AssetAdaptorCollectionWarning> _onWarning;

        private readonly string _collectorVersion;
        private ITrace Trace { get; }

        public DossierConnector(
            ITrace traceLog,
            DossierConfig config,string collectorVersion)
        {

            // Paths must be non-null because TraverseLegacy calls ToList on it. An empty sequence
            // still passes this check.
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNull(config.Paths, nameof(config.Paths));

            Trace = new ContextLogger(traceLog, nameof(DossierConnector));
            _config = config;

            Trace.Debug("DossierConnector started");
            _collectorVersion = collectorVersion;

        }

  

        public async Task<Resources::ValdafenFDocumentType> TraverseLegacy(
            Action<DossierCallbackAction> onProgress,
            Action<AssetAdaptorCollectionWarning> onWarning, CancellationToken cancellationToken)
        {
            _onProgress = onProgress;
            _onWarning = onWarning;
            _cancellationToken = cancellationToken;

            TargetPathManager.OnCompleteDelegate onCompleteDelegate = OnComplete;
            TargetPathManager.OnProgressDelegate onProgressDelegate = OnProgress;
            TargetPathManager.OnWarningDelegate onWarningDelegate = OnWarning;

            // Compression sampling is enabled only for a percentage above zero, so 20 enables it
            // with a 20 percent share. The literals false, 8, 19 and DayOfWeekMask.None are fixed
            // arguments whose meaning lies in TargetPathManager.
            var targetManager = new TargetPathManager(
                _config.Paths.ToList(),
                onCompleteDelegate,
                onProgressDelegate,
                onWarningDelegate,
                _config.MaxConcurrentThreads,
                _config.PercentageOfFilesToTestForCompression > 0,
                _config.PercentageOfFilesToTestForCompression,
                _config.TestForDedup,
                false,
                8,
                19,
                DayOfWeekMask.None,
                _config.FileBytesToBeRead,
                 Trace, cancellationToken, _collectorVersion);
            try
            {
                // Scan is synchronous, so it runs on a thread-pool task to let the caller await
                // it. The token reaches the manager, not Task.Run.
                await Task.Run(() => { targetManager.Scan(); });
            }
            catch (AggregateException ae)
            {
                // Rethrows the first inner exception so callers see the underlying error rather
                // than the wrapper. If there are none, the expression is null, and throwing null
                // raises NullReferenceException.
                throw ae.InnerExceptions?.FirstOrDefault();
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates unchanged, so no document is built.
                throw;
            }
            // Reached only after Scan returns without throwing.
            return targetManager.CreateDocument();

        }

        /// <summary>
        /// Writes through Utf8StringWriter so the XML declaration states UTF-8 rather than
        /// StringWriter's default UTF-16. A new XmlSerializer is built on each call.
        /// </summary>
        public string SerializeValdaFenDocument(Resources::ValdafenFDocumentType document)
        {
            using (var writer = new Utf8StringWriter())
            {
                XmlSerializer xs = new XmlSerializer(typeof(Resources::ValdafenFDocumentType));

                xs.Serialize(writer, document);

                return writer.ToString();
            }
        }

        /// <summary>
        /// Supplied to satisfy the manager's completion delegate and does nothing. Per-path
        /// outcomes reach the caller only through OnProgress.
        /// </summary>
        private void OnComplete(TargetPathManager pathUpdate)
        {            
        }

        private void OnProgress(string rootPath, long files, long size, bool completed, TargetPath.ValdafenFCompleteStatus status)
        {
            // Updates that arrive after cancellation are dropped, even while the scan is still
            // winding down.
            if (_cancellationToken.IsCancellationRequested)
            {
                return;
            }
            if (_onProgress == null)
            {
                return;
            }

            // A status that matches no case below stays None, which is described as "Not Started".
            PathCollectionStatus newStatus = PathCollectionStatus.None;

            switch (status)
            {
                case TargetPath.ValdafenFCompleteStatus.NotComplete:
                    newStatus = PathCollectionStatus.InProgress;
                    break;
                case TargetPath.ValdafenFCompleteStatus.Success:
                    newStatus = PathCollectionStatus.Completed;
                    break;
                case TargetPath.ValdafenFCompleteStatus.Error:
                    newStatus = PathCollectionStatus.Error;
                    break;
                case TargetPath.ValdafenFCompleteStatus.Cancelled:
                    newStatus = PathCollectionStatus.Cancelled;
                    break;
            }

            // StatusMessage comes from GetEnumDescription on the mapped status. For example,
            // Success maps to Completed, whose Description is "Completed".
            var onProgressAction = new DossierCallbackAction
            {
                            Path = rootPath,
                            Status = newStatus,
                            StatusMessage = DossierModels.EnumExtensionMethods.GetEnumDescription(newStatus),
                            TotalFileCount = files,
                            TotalSize = size
            };
           _onProgress.Invoke(onProgressAction);
        }

        private void OnWarning(AssetAdaptorCollectionWarning warning)
        {
            // Warnings follow the same rule as progress: nothing is passed on after cancellation
            // or when no callback was given.
            if (_cancellationToken.IsCancellationRequested)
            {
                return;
            }
            if (_onWarning == null)
            {
                return;
            }
            _onWarning.Invoke(warning);
        }
    }
}
