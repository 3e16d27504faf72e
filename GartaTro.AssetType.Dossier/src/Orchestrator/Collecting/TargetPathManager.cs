// Runs the scan of every configured path (one TargetPath each, in parallel on a scheduler limited to
// the configured thread count, sharing one dedup table), reports their progress and warnings, and
// builds the dossier document from their collections.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Dossier.Models;
using GartaTro.AssetType.Dossier.Orchestrator.File;
using GartaTro.AssetType.Dossier.Orchestrator.Resources;
using GartaTro.AssetType.Dossier.Orchestrator.Utility;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;

namespace GartaTro.Assettype.Dossier.Orchestrator.Collecting
{
    public class TargetPathManager
    {
        public delegate void OnCompleteDelegate(TargetPathManager manager);
        public delegate void OnProgressDelegate(string rootPath, long files, long size, bool completed, TargetPath.ValdafenFCompleteStatus status);
        public delegate void OnWarningDelegate(AssetAdaptorCollectionWarning warning);

        private readonly OnCompleteDelegate _onComplete;
        private readonly OnProgressDelegate _onProgress;
        private readonly ITrace _logger;
        private readonly CancellationToken _cancellationToken;
        private readonly string _collectorVersion;
        private readonly List<TargetPath> _targetPaths;

        /// <summary>
        /// The factory whose scheduler runs the path scans (and their parallel checks): at most
        /// maxThreads tasks at a time.
        /// </summary>
        public TaskFactory TaskFactory { get; }

        public TargetPathManager(List<PathInfo> paths, OnCompleteDelegate onComplete, OnProgressDelegate onProgress, OnWarningDelegate onWarning,
            int maxThreads, bool testCompressibility, int compressibilityPercentage, bool testDeDup, bool throttleBusyPeriod, int busyLow, int busyHigh,
            DayOfWeekMask dow, int bufferSize, ITrace logger, CancellationToken cancellationToken, string collectorVersion)
        {
            if (paths == null)
            {
                throw new ArgumentNullException(nameof(paths));
            }

            _onComplete = onComplete;
            _onProgress = onProgress;
            _logger = logger;
            _cancellationToken = cancellationToken;
            _collectorVersion = collectorVersion;
            TaskFactory = new TaskFactory(cancellationToken, TaskCreationOptions.None, TaskContinuationOptions.None,
                new ConcurrentExclusiveSchedulerPair(TaskScheduler.Default, maxThreads).ConcurrentScheduler);

            var dedupTable = new Lazy<OptimizedBinaryTrieHash>(() => new OptimizedBinaryTrieHash(), LazyThreadSafetyMode.ExecutionAndPublication);
            _targetPaths = paths.Select(path => new TargetPath(this, path, OnPathComplete, OnPathProgress, warning => onWarning(warning),
                testCompressibility, compressibilityPercentage, testDeDup, throttleBusyPeriod, busyLow, busyHigh, dow, dedupTable, bufferSize, logger)).ToList();
        }

        /// <summary>
        /// Scans all paths and returns when every scan has ended; a cancelled scan surfaces as an
        /// AggregateException holding the OperationCanceledException.
        /// </summary>
        public void Scan()
        {
            Task.WaitAll(_targetPaths.Select(targetPath => TaskFactory.StartNew(() => targetPath.Scan(_cancellationToken))).ToArray());
            _onComplete?.Invoke(this);
        }

        /// <summary>
        /// The dossier document of all paths, in the configured order.
        /// </summary>
        public ValdafenFDocumentType CreateDocument()
        {
            return new DocumentGenerator(new DossierVersion(_collectorVersion), _logger)
                .CreateDocumentType(_targetPaths.Select(targetPath => targetPath.Collection).ToArray());
        }

        private void OnPathProgress(TargetPath targetPath)
        {
            _onProgress?.Invoke(targetPath.RootPath.Path, targetPath.Collection.NumberOfFiles, targetPath.Collection.TotalSizeOfFiles, false, targetPath.CompleteStatus);
        }

        private void OnPathComplete(TargetPath targetPath)
        {
            _onProgress?.Invoke(targetPath.RootPath.Path, targetPath.Collection.NumberOfFiles, targetPath.Collection.TotalSizeOfFiles, true, targetPath.CompleteStatus);
        }
    }
}
