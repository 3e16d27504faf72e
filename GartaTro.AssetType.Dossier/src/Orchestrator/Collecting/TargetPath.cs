 /*
  * Scans one root path through Win32 find and handle calls, recording every file's size,
  * timestamps, extension and compressed or encrypted flag into a Collection, and sampling file
  * contents to detect backend compression and, when enabled, to estimate compressibility and
  * deduplication. Scan runs once per instance: it optionally impersonates the path's credentials,
  * then TraverseFileSystem walks the tree, keeping a lone subdirectory on an explicit stack and
  * sending two or more to Parallel.ForEach with recursive calls. Each file goes through
  * ProcessFile, which feeds the collection and calls the backend, compressibility and dedup tests,
  * each updating its own counters under its own lock. Directory identity hashes let a folder
  * reached a second time be skipped. When traversal ends, Scan copies the counters into the
  * collection and invokes the completion callback.
  */
 using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.Security;
using System.Linq;
using GartaTro.AssetType.Dossier.Models;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using GartaTro.Assettype.Dossier.Orchestrator.Data;
using GartaTro.AssetType.Dossier.Orchestrator.Util;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.AssetType.Dossier.Orchestrator.Utility;
using GartaTro.Collector.Common.Helper;
using System.Text;
using System.IO.Compression;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.AssetType.Dossier.Resources;
using GartaTro.AssetType.Dossier.Helpers;

namespace GartaTro.Assettype.Dossier.Orchestrator.Collecting
{

    /// <summary>
    /// Holds information about the target path being scanned.
    /// </summary>
    public class TargetPath
    {

        /// <summary>
        /// Running status states that this class is in.
        /// </summary>
        public enum ValdafenFRunningStatus
        {
            /// <summary>
            /// Initial state set at construction; Scan requires this state and throws if it finds
            /// any other, so each instance scans once.
            /// </summary>
            Init,
            /// <summary>
            /// Set under _lock when Scan starts; it stays here if Scan leaves through a
            /// cancellation exception.
            /// </summary>
            Scan,
            /// <summary>
            /// Set by Scan after traversal ends without cancellation, together with a Success or
            /// Error complete status.
            /// </summary>
            Complete
        }

        /// <summary>
        /// Complete status states that this class is in.
        /// </summary>
        public enum ValdafenFCompleteStatus
        {
            /// <summary>
            /// Default until Scan finishes, paired with the Init or Scan running status.
            /// </summary>
            NotComplete,
            /// <summary>
            /// Traversal returned without an exception and the token was not cancelled.
            /// </summary>
            Success,
            /// <summary>
            /// An exception other than cancellation escaped traversal; it is logged, not rethrown,
            /// so the counters are still copied and the completion callback still runs.
            /// </summary>
            Error,
            /// <summary>
            /// Set when the token is cancelled by the end of traversal; Scan then throws
            /// OperationCanceledException, so the counters are not copied into the collection and
            /// the completion callback does not run.
            /// </summary>
            Cancelled,
        }

        /// <summary>
        /// States of testing for backend compression
        /// </summary>
        public enum BACKEND_COMPRESSION_TEST_STATUS
        {
            NOT_SET,
            /// <summary>
            /// Initial value of the backend test field even when compressibility testing is off, so
            /// files of at least one dedup page are tested for backend compression in every scan.
            /// </summary>
            TESTING,
            /// <summary>
            /// Reached when failed backend tests reach _maxBackendCompressionTestAttempts (32);
            /// ProcessFile then stops calling the backend test.
            /// </summary>
            TESTING_STOPPED_FAILED,
            /// <summary>
            /// Reached when a test finds no size difference and the attempt count has reached 32.
            /// </summary>
            TESTING_COMPLETE_NO_BACKEND_COMPRESSION,
            /// <summary>
            /// Reached as soon as one file reads at least 25% more bytes by seeking than its
            /// directory entry reports; Scan then discards the compressibility results.
            /// </summary>
            TESTING_COMPLETE_BACKEND_COMPRESSION_DETECTED
        }

        /// <summary>
        /// States of testing for compressibility
        /// </summary>
        public enum TEST_FOR_COMPRESSIBILITY_STATUS
        {
            /// <summary>
            /// Used when compressibility testing is off, and set by Scan at the end when backend
            /// compression was detected.
            /// </summary>
            NOT_SET,
            /// <summary>
            /// While in this state ProcessFile samples selected eligible files, and the busy-period
            /// throttle sleeps 500 ms per file when dedup is off.
            /// </summary>
            TESTING,
            /// <summary>
            /// Set when compressibility test errors reach 1024; afterwards each eligible file
            /// raises a medium warning instead of being tested.
            /// </summary>
            TESTING_STOPPED_FAILED,
            /// <summary>
            /// Set by Scan at the end if sampling was still running and no backend compression was
            /// detected.
            /// </summary>
            TESTED
        }

        /// <summary>
        /// The root path being scanned.
        /// </summary>
        public readonly PathInfo RootPath;

        /// <summary>
        /// Collection results of the scan.
        /// </summary>
        public Data.Collection Collection { get { return _collection; } }

        /// <summary>
        /// Running status.
        /// </summary>
        public ValdafenFRunningStatus RunningStatus { get { lock (_lock) { return _runningStatus; } } }

        /// <summary>
        /// Complete Status.
        /// </summary>
        public ValdafenFCompleteStatus CompleteStatus { get { lock (_lock) { return _completeStatus; } } }

        /// <summary>
        /// Our stopwatch for timimg this target.
        /// </summary>
        private Stopwatch _stopwatch = new Stopwatch();

        /// <summary>
        /// Last time we reported progress.
        /// </summary>
        private Stopwatch _lastProgressUpdate = new Stopwatch();

        /// <summary>
        /// Manager
        /// </summary>
        private readonly TargetPathManager _manager;

        /// <summary>
        /// Number of directories read.
        /// </summary>
        private int _folders;

        /// <summary>
        /// The cancellation token we are attached to.
        /// </summary>
        private CancellationToken _cancellationToken;

        /// <summary>
        /// Used to ensure only one thread performs this test.
        /// </summary>
        private object _testForBackendLock = new Object();

        /// <summary>
        /// Maximum number of tests to conduct to determine if the backend is compressing.
        /// </summary>
        private int _maxBackendCompressionTestAttempts = 32;

        /// <summary>
        /// Number of times we have attempted to test for backend compression.
        /// </summary>
        private int _backendCompressionTestAttempts = 0;

        /// <summary>
        /// Number of errors attempting to figure out if there is backend compression.
        /// </summary>
        private int _backendCompressionTestErrors = 0;

        /// <summary>
        /// Are we still testing for backen compression?
        /// </summary>
        private BACKEND_COMPRESSION_TEST_STATUS _backendCompressionTestStatus = BACKEND_COMPRESSION_TEST_STATUS.TESTING;

        /// <summary>
        /// Threshold to determine if the backend is compressing a file.
        /// </summary>
        private const double BACKEND_COMPRESSION_DIFF_THRESHOLD = 0.25;

        /// <summary>
        /// Keeps track of the number of files to determine when we should compress data that is sampled.
        /// </summary>
        private int _fileRotate = 0;

        /// <summary>
        /// How often to test for compressibiilty ratio.
        /// </summary>
        private int _compressEveryNFiles = 100;

        /// <summary>
        /// Lock to be used when doing calculations.
        /// </summary>
        private object _testForCompressibilityLock = new Object();

        /// <summary>
        /// Are we currently testing for compressibility, or are we done?
        /// </summary>
        private TEST_FOR_COMPRESSIBILITY_STATUS _testForCompressibilityStatus = TEST_FOR_COMPRESSIBILITY_STATUS.TESTING;

        /// <summary>
        /// Minimum size to be eligible for a compressibility test.  Files smaller than this size will never be tested.
        /// </summary>
        private const long MIN_COMPRESSIBILITY_FILE_SIZE = 8192;

        /// <summary>
        /// Number of bytes to read at a time so we can compress.
        /// </summary>
        private const int COMPRESSIBILITY_FILE_READ_SIZE = 15728640;

        /// <summary>
        /// Maximum number of test for compressibility erros we should have before discontinuing.  This is to ensure we don't create a memory leak
        /// causing the exe to crash.
        /// </summary>
        private int _maxTestForCompressibilityErrors = 1024;

        /// <summary>
        /// Number of test for compressibility errors we have encountered, when this number reaches the max, we stop testing for compressibility.
        /// </summary>
        private int _testForCompressibilityErrors = 0;

        /// <summary>
        /// Number of files we have tested for compressibility.
        /// </summary>
        private long _filesTestedForCompressibility = 0;

        /// <summary>
        /// Total test size of tested files for compressibility.
        /// </summary>
        private long _compressibilityTestSize;

        /// <summary>
        /// Total compressed test size of tested files.
        /// </summary>
        private long _compressedTestSize;

        /// <summary>
        /// Error count for dedup testing.
        /// </summary>
        private int _testForDedupErrors;

        /// <summary>
        /// Number of files tested for de-dup.
        /// </summary>
        private long _filesTestedForDeDup = 0;

        /// <summary>
        /// Lock for counting file errors.
        /// </summary>
        private object _fileErrorsLock = new Object();

        /// <summary>
        /// Total file errors.
        /// </summary>
        private int _fileErrors;

        /// <summary>
        /// Lock for counting directory errors.
        /// </summary>
        private object _dirErrorsLock = new Object();

        /// <summary>
        /// Total directory errors.
        /// </summary>
        private int _dirErrors;

        /// <summary>
        /// for thread saftey
        /// </summary>
        private object _dedupLock = new Object();

        /// <summary>
        /// Dedup estimate for all files scanned.
        /// </summary>
        private long _dedupEstimate = 0;

        /// <summary>
        /// Total bytes read for de-dup calculations.
        /// </summary>
        private long _dedupTestSize = 0;

        /// <summary>
        /// How many bytes to read at a time.
        /// </summary>
        private const int DEDUP_READ_SIZE = 10485760;

        /// <summary>
        /// The dedup page size, this is different on each OS
        /// </summary>
        private const int DEDUP_PAGE_SIZE = 4096;

        /// <summary>
        /// Pool of buffers for holding data from files we want to check for de-dup.
        /// </summary>
        private static GartaTro.AssetType.Dossier.Orchestrator.Util.BufferPool _dedupBufferPool = new GartaTro.AssetType.Dossier.Orchestrator.Util.BufferPool(DEDUP_READ_SIZE);

        /// <summary>
        /// Holds the raw bytes read from the start of a file for the compressibility sample; the
        /// constructor reassigns it with a pool built from its bufferSize argument.
        /// </summary>
        private static GartaTro.AssetType.Dossier.Orchestrator.Util.BufferPool _compressibilityBufferPool = new GartaTro.AssetType.Dossier.Orchestrator.Util.BufferPool(COMPRESSIBILITY_FILE_READ_SIZE);

        /// <summary>
        /// Backing arrays for the fixed-size MemoryStream that receives deflate output; one dedup
        /// page larger than the read buffer, leaving room for deflate framing when the data does
        /// not shrink.
        /// </summary>
        private static GartaTro.AssetType.Dossier.Orchestrator.Util.BufferPool _compressibilityMemoryStreamBufferPool = new GartaTro.AssetType.Dossier.Orchestrator.Util.BufferPool(COMPRESSIBILITY_FILE_READ_SIZE + DEDUP_PAGE_SIZE);

        /// <summary>
        /// My collection data.
        /// </summary>
        private readonly Data.Collection _collection;

        /// <summary>
        /// Delegate to call when complete.
        /// </summary>
        private readonly OnCompleteDelegate _onComplete;
        /// <summary>
        /// Invoked once, at the end of a Scan that was not cancelled, after the counters have been
        /// copied into the collection.
        /// </summary>
        public delegate void OnCompleteDelegate(TargetPath targetPath);

        /// <summary>
        /// Delegate to call when we have progress.
        /// </summary>
        private readonly OnProgressDelegate _onProgress;
        /// <summary>
        /// Invoked from ProcessFile for the first file and then at most about once per second,
        /// timed by _lastProgressUpdate.
        /// </summary>
        public delegate void OnProgressDelegate(TargetPath targetPath);

        /// <summary>
        /// Receives per-file warnings: access denied when opening a path for metadata, and the
        /// notice that compressibility testing stopped after too many errors.
        /// </summary>
        private readonly OnWarningDelegate _onWarning;
        public delegate void OnWarningDelegate(AssetAdaptorCollectionWarning warning);

        /// <summary>
        /// My running state.
        /// </summary>
        private ValdafenFRunningStatus _runningStatus;

        /// <summary>
        /// My complete state.
        /// </summary>
        private ValdafenFCompleteStatus _completeStatus;

        // Parallel.  Since root is complete we will do a simple parallel approach.  Not using a work stealing queue for
        // this, messy.
        private ParallelOptions _parallelOptions = new ParallelOptions();

        /// <summary>
        /// Lock for updating results.
        /// </summary>
        private object _lock = new Object();

        /// <summary>
        /// Minimum number of files to process before really considering a parallel approach for reading dir entries.
        /// </summary>
        private readonly int _minFilesForParallel;

        /// <summary>
        /// Are we testing for dedup?
        /// </summary>
        private readonly bool _testDeDup;

        /// <summary>
        /// When false, IsBusyPeriod always returns false and none of the throttling sleeps occur.
        /// </summary>
        private readonly bool _throttleBusyPeriod;

        /// <summary>
        /// First local hour, inclusive, of the busy window checked by IsBusyPeriod.
        /// </summary>
        private readonly int _busyLow;

        /// <summary>
        /// Hour at which the busy window ends, exclusive; with _busyLow 8 and _busyHigh 18, 17:59
        /// is busy and 18:00 is not.
        /// </summary>
        private readonly int _busyHigh;

        /// <summary>
        /// Days on which the busy window applies; on any day whose flag is clear, IsBusyPeriod
        /// returns false.
        /// </summary>
        private readonly DayOfWeekMask _dow;

        /// <summary>
        /// Giant list of dedup hashes.
        /// </summary>
        private readonly Lazy<OptimizedBinaryTrieHash> _dedupTable;

        /// <summary>
        /// Cache for getting information on files and directories. Used by TraverseFileSystem
        /// </summary>
        private Win32_Find_Data_Wrapper _findDataCache = new Win32_Find_Data_Wrapper();

        /// <summary>
        /// Locks the _findDataCache
        /// </summary>
        private object _findlock = new object();

        /// <summary>
        /// Wrapped by the constructor in a ContextLogger tagged with the class name.
        /// </summary>
        private readonly ITrace _logger;

        // Accessible from other TargetPath objects
        public long FilesReadDedup = 0;
        /// <summary>
        /// Number of files whose compressibility sample read at least one byte, incremented with
        /// Interlocked because files are processed on parallel threads.
        /// </summary>
        public long FilesReadComp = 0;
        /// <summary>
        /// Sum of sampled bytes, added under _lock; both counters are logged at the end of Scan.
        /// </summary>
        public long TotalBytesReadForCompression = 0;

        /// <summary>
        /// Validates the required arguments, then derives the parallelism limits from the processor
        /// count and the sampling rate from compressibilityPercentage. Scanning itself does not
        /// start until Scan is called.
        /// </summary>
        public TargetPath(TargetPathManager manager, PathInfo rootPath, OnCompleteDelegate onComplete, OnProgressDelegate onProgress, OnWarningDelegate onWarning, bool testCompressibility, int compressibilityPercentage, bool testDeDup, bool throttleBusyPeriod, int busyLow, int busyHigh, DayOfWeekMask dow, Lazy<OptimizedBinaryTrieHash> dedupTable, int bufferSize, ITrace logger)
        {
            // Every delegate and the dedup table are required; the logger and the day mask are not
            // checked here.
            if (manager == null) { throw new ArgumentNullException("manager"); }
            if (rootPath == null)
            {
                throw new ArgumentNullException("rootPath");
            }

            if (onComplete == null)
            {
                throw new ArgumentNullException("onComplete");
            }

            if (onProgress == null)
            {
                throw new ArgumentNullException("onProgress");
            }

            if (onWarning == null)
            {
                throw new ArgumentNullException("onWarning");
            }

            if (dedupTable == null)
            {
                throw new ArgumentNullException("dedupTable");
            }

            _manager = manager;
            RootPath = rootPath;
            _onComplete = onComplete;
            _onProgress = onProgress;
            _onWarning = onWarning;
            _dedupTable = dedupTable;
            _logger = new ContextLogger(logger, nameof(TargetPath));

            _logger.Debug($"TargetPath started with testCompressibility: {testCompressibility}, compressibilityPercentage: {compressibilityPercentage}, testDeDup: {testDeDup}, bufferSize: {bufferSize}");

            // Both the file-count threshold used by CheckIfDuplicate and the parallel degree are
            // twice the logical processor count, for example 16 on an 8-processor machine.
            _minFilesForParallel = (Environment.ProcessorCount * 2);

            // The collection is keyed by the root path string and receives one AddFile call per
            // processed file.
            _collection = new Data.Collection(rootPath.Path, _logger);

            _parallelOptions.MaxDegreeOfParallelism = Environment.ProcessorCount * 2;
            // Parallel loops that use _parallelOptions run on the manager's scheduler rather than
            // the default one.
            _parallelOptions.TaskScheduler = _manager.TaskFactory.Scheduler;

            if (testCompressibility)
            {
                // These states switch sampling on; the backend field already holds TESTING from
                // its initializer.
                _backendCompressionTestStatus = BACKEND_COMPRESSION_TEST_STATUS.TESTING;
                _testForCompressibilityStatus = TEST_FOR_COMPRESSIBILITY_STATUS.TESTING;
                // A zero percentage would make _compressEveryNFiles 100, which the rotation
                // counter (0 to 99) never reaches, so no file would ever be sampled.
                if (compressibilityPercentage == 0)
                {
                    throw new ArgumentException("compressibilityPercentage cannot be 0 if testing compressibility.");
                }
                // A file is sampled when the rotation counter is at or above this value. With 25%
                // the value is 75 and counter values 75 to 99 qualify, so 25 of every 100 eligible
                // files are tested; with 100% the value is 0 and every file is.
                _compressEveryNFiles = 100 - compressibilityPercentage;
                _logger.Info(String.Format("Compression testing enabled for path \"{0}\" at {1}%", RootPath.Path, compressibilityPercentage));
            }
            else
            {
                // NOT_SET makes ProcessFile skip both sampling and the too-many-errors warning,
                // since the error count stays at zero.
                _testForCompressibilityStatus = TEST_FOR_COMPRESSIBILITY_STATUS.NOT_SET;
                _logger.Info(String.Format("NOT testing compression for path \"{0}\"", RootPath.Path));
            }

            _testDeDup = testDeDup;
            if (testDeDup)
            {
                _logger.Info(String.Format("Testing de-dup for path \"{0}\"", RootPath.Path));
            }
            else
            {
                _logger.Info(String.Format("NOT testing de-dup for path \"{0}\"", RootPath.Path));
            }

            _throttleBusyPeriod = throttleBusyPeriod;
            _busyLow = busyLow;
            _busyHigh = busyHigh;
            _dow = dow;

            // Pools sized from bufferSize bound how much of each file is sampled for
            // compressibility; the second has one extra dedup page of headroom for deflate output.
            _compressibilityBufferPool = new BufferPool(bufferSize);
            _compressibilityMemoryStreamBufferPool = new BufferPool(bufferSize + DEDUP_PAGE_SIZE);
        }

        /// <summary>
        /// Determines if this is currently a time where we should consume fewer resources because the system is busy.
        /// </summary>
        /// <returns>True if now is a busy time.</returns>
        public bool IsBusyPeriod()
        {
            // Busy means throttling is enabled, today's flag is set in _dow and the current local
            // hour lies between _busyLow inclusive and _busyHigh exclusive.
            if (!_throttleBusyPeriod)
            {
                return false;
            }

            DateTime now = DateTime.Now;
            // Each weekday check returns false when that day's flag is absent from the mask; only
            // the check for today can match.
            if (now.DayOfWeek == DayOfWeek.Monday && !_dow.HasFlag(DayOfWeekMask.Mon))
            {
                return false;
            }

            if (now.DayOfWeek == DayOfWeek.Tuesday && !_dow.HasFlag(DayOfWeekMask.Tue))
            {
                return false;
            }

            if (now.DayOfWeek == DayOfWeek.Wednesday && !_dow.HasFlag(DayOfWeekMask.Wed))
            {
                return false;
            }

            if (now.DayOfWeek == DayOfWeek.Thursday && !_dow.HasFlag(DayOfWeekMask.Thur))
            {
                return false;
            }

            if (now.DayOfWeek == DayOfWeek.Friday && !_dow.HasFlag(DayOfWeekMask.Fri))
            {
                return false;
            }

            if (now.DayOfWeek == DayOfWeek.Saturday && !_dow.HasFlag(DayOfWeekMask.Sat))
            {
                return false;
            }

            if (now.DayOfWeek == DayOfWeek.Sunday && !_dow.HasFlag(DayOfWeekMask.Sun))
            {
                return false;
            }

            // If _busyLow is not below _busyHigh, this condition is always true and no hour counts
            // as busy.
            if (now.Hour < _busyLow || now.Hour >= _busyHigh)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scans the target path and fills in the results.
        /// Perform the actual work.
        /// </summary>
        public void Scan(CancellationToken cancellationToken)
        {
            // Holds a non-cancellation failure from traversal so the method can still finish and
            // report an Error status.
            Exception taskError = null;

            // Stored on the instance because ProcessFile, the sampling tests and
            // TraverseFileSystem all read it.
            _cancellationToken = cancellationToken;

            // An already-cancelled token returns before the state changes, so the instance stays
            // in Init and no completion callback fires.
            if (_cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // The state check and the move to Scan happen under one lock, so two concurrent calls
            // cannot both proceed.
            lock (_lock)
            {
                if ((_completeStatus != ValdafenFCompleteStatus.NotComplete) ||
                    (_runningStatus != ValdafenFRunningStatus.Init))
                {
                    throw new InvalidOperationException("Scan() cannot be called more than once.");
                }

                _runningStatus = ValdafenFRunningStatus.Scan;
            }

            _logger.Info(String.Format("Starting scan for target \"{0}\"", RootPath.Path));

            // Start and End are UTC wall-clock times; the stopwatch gives the duration logged at
            // the end.
            _collection.Start = DateTime.UtcNow;
            _stopwatch.Start();

            try
            {
                // Credentials on the PathInfo are used only when a non-blank user name is present;
                // the traversal then runs inside the impersonation callback.
                if (!string.IsNullOrWhiteSpace(RootPath.Username))
                {
                    _logger.Debug("TargetPath - Going to Impersonate");
                    ImpersonationHelper.Impersonate(RootPath.Domain, RootPath.Username, RootPath.Password,
                        () =>
                        {
                            // The root descriptor has no parent, so ancestor walks in TestHash
                            // stop here; its name is the last segment of the path.
                            var root = new DirectoryDescriptor(null, RootPath.Path, Path.GetFileName(RootPath.Path));
                            TraverseFileSystem(root);
                        });
                }
                else
                {
                    var root = new DirectoryDescriptor(null, RootPath.Path, Path.GetFileName(RootPath.Path));
                    TraverseFileSystem(root);
                }
            }
            catch (OperationCanceledException)
            {
                throw; // Don't obscure cancellation exceptions.
            }
            catch (Exception e)
            {
                // A different exception raised while cancellation was requested is turned into
                // OperationCanceledException here, so only failures without cancellation reach the
                // Error path.
                _cancellationToken.ThrowIfCancellationRequested();
                _logger.Error("Unexpected exception traversing the file system", e);
                taskError = e;
            }

            _logger.Debug("Total files read for Compression: " + FilesReadComp.ToString());
            _logger.Debug("Total bytes read for Compression: " + TotalBytesReadForCompression.ToString());

            lock (_lock)
            {
                // Cancellation seen after traversal, including early returns from
                // TraverseFileSystem, records Cancelled and then throws, so the running status
                // does not move to Complete and nothing below runs.
                if (_cancellationToken.IsCancellationRequested)
                {
                    _completeStatus = ValdafenFCompleteStatus.Cancelled;
                    _cancellationToken.ThrowIfCancellationRequested();
                }
                else if (taskError != null)
                {
                    _completeStatus = ValdafenFCompleteStatus.Error;
                }
                else
                {
                    _completeStatus = ValdafenFCompleteStatus.Success;
                }

                _runningStatus = ValdafenFRunningStatus.Complete;
            }

            _stopwatch.Stop();
            _collection.End = DateTime.UtcNow;

            _logger.Info(String.Format("Scan complete for target path \"{0}\".  Scan took:{1}", RootPath.Path, ValdafenFTimeSpanFormatter.Format(_stopwatch.Elapsed)));

            // Only an active compressibility test is finalized; NOT_SET and TESTING_STOPPED_FAILED
            // pass through unchanged.
            if (_testForCompressibilityStatus == TEST_FOR_COMPRESSIBILITY_STATUS.TESTING)
            {
                // Transition from testing compression to testing stopped.  If we did perform
                // compression then we want to use that value, not the results we got from performing
                // a small test.
                if (_backendCompressionTestStatus == BACKEND_COMPRESSION_TEST_STATUS.TESTING_COMPLETE_BACKEND_COMPRESSION_DETECTED)
                {
                    // The collected sizes and error count are zeroed so the collection carries no
                    // compressibility figures from the sampled files.
                    _testForCompressibilityStatus = TEST_FOR_COMPRESSIBILITY_STATUS.NOT_SET;
                    _compressedTestSize = 0;
                    _compressibilityTestSize = 0;
                    _testForCompressibilityErrors = 0;
                }
                else
                {
                    _testForCompressibilityStatus = TEST_FOR_COMPRESSIBILITY_STATUS.TESTED;
                }
            }

            // Traversal has returned by this point, including every parallel branch, so the
            // counters are copied without taking their locks.
            _collection.BackendCompressionTestStatus = _backendCompressionTestStatus;
            _collection.CompressibilityStatus = _testForCompressibilityStatus;
            _collection.CompressedTestSize = _compressedTestSize;
            _collection.CompressibilityTestSize = _compressibilityTestSize;
            _collection.FilesTestedForCompressibility = _filesTestedForCompressibility;
            _collection.MaxTestForCompressibilityErrors = _maxTestForCompressibilityErrors;
            _collection.TestForCompressibilityErrors = _testForCompressibilityErrors;
            _collection.TestForDeDup = _testDeDup;
            _collection.DeDupErrors = _testForDedupErrors;
            _collection.DeDupEstimate = _dedupEstimate;
            _collection.DeDupTestSize = _dedupTestSize;
            _collection.FilesTestedForDeDup = _filesTestedForDeDup;
            _collection.FileErrors = _fileErrors;
            _collection.DirectoryErrors = _dirErrors;

            // The constructor rejects a null delegate, so this always invokes it.
            if (_onComplete != null)
            {
                _onComplete.Invoke(this);
            }
        }

        /// <summary>
        /// Converts two 32 bit values into an 64 bit value.
        /// </summary>
        /// <param name="low"></param>
        /// <param name="high"></param>
        /// <returns></returns>
        private long ConvertHighLowToLong(uint low, uint high)
        {
            // low is zero-extended and high is shifted into the upper 32 bits: low 0x10 with high
            // 0x1 gives 0x100000010, that is 4294967312. Used for FILETIME halves and the split
            // file size.
            return low | ((long)high << 32);
        }

        /// <summary>
        /// Records one directory entry in the collection, reports progress, then runs the backend,
        /// compressibility and dedup tests on the file in that order. Failures are counted once in
        /// _fileErrors; every path that does not throw returns true.
        /// </summary>
        private bool ProcessFile(Win32_Find_Data_Wrapper win32_find_data, string parentFolderPath)
        {
            // Cancellation is checked here and between the content tests, each of which may read
            // up to a full buffer from the file.
            _cancellationToken.ThrowIfCancellationRequested();
            if (parentFolderPath == null)
            {
                throw new ArgumentNullException("parentFolderPath");
            }

            // Collect a few fields.
            bool error = false;
            try
            {
                // The find data holds each time as two 32-bit halves; combining them and
                // converting as UTC gives the access, write and creation times passed to AddFile.
                DateTime access = DateTime.FromFileTimeUtc(ConvertHighLowToLong(win32_find_data.Data.ftLastAccessTime.DateTimeLow, win32_find_data.Data.ftLastAccessTime.DateTimeHigh));
                DateTime write = DateTime.FromFileTimeUtc(ConvertHighLowToLong(win32_find_data.Data.ftLastWriteTime.DateTimeLow, win32_find_data.Data.ftLastWriteTime.DateTimeHigh));
                DateTime created = DateTime.FromFileTimeUtc(ConvertHighLowToLong(win32_find_data.Data.ftCreationTime.DateTimeLow, win32_find_data.Data.ftCreationTime.DateTimeHigh));
                long size = ConvertHighLowToLong(win32_find_data.Data.nFileSizeLow, win32_find_data.Data.nFileSizeHigh);
                // Encrypted and compressed attributes both mark the file as already compressed for
                // the collection and keep it out of compressibility sampling.
                bool encrypted = ((win32_find_data.Data.dwFileAttributes & Kernel32.FileAttributes.Encrypted) == Kernel32.FileAttributes.Encrypted);
                bool compressedAttribute = ((win32_find_data.Data.dwFileAttributes & Kernel32.FileAttributes.Compressed) == Kernel32.FileAttributes.Compressed);
                string extension = WindowsFileExtension.GetExtension(win32_find_data.Data.cFileName);

                // Some of these files don't always have the windows compressed metadata attribute set, so instead, we are 
                // assuming that all files with these types of extensions are compressed
                if (!(compressedAttribute || encrypted))
                {
                    // Extension matching runs only for files with neither attribute; a match sets
                    // compressedAttribute, so the file is reported as compressed and never sampled
                    // for compressibility.
                    if (!string.IsNullOrEmpty(extension))
                    {
                        // Comparison ignores case, so a name ending in .JPG matches .jpg; the
                        // extensions are matched exactly as listed.
                        if (extension.Equals(".zip", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".cab", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".7z", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".7zip", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".gz", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".bz2", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".bz", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".gzip", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".jepg", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".png", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".gif", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".mp3", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".mpeg", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".mov", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".rar", StringComparison.InvariantCultureIgnoreCase)
                          || extension.Equals(".mp4", StringComparison.InvariantCultureIgnoreCase))
                        {
                            compressedAttribute = true;
                        }
                    }

                }

                _logger.Debug($"File Length: {win32_find_data.Data.cFileName} {size}");

                // The last argument is true when the file is encrypted, carries the compressed
                // attribute, or has a listed extension.
                _collection.AddFile(size, created, access, write, extension, encrypted || compressedAttribute);

                // Report on our status.
                if (!_cancellationToken.IsCancellationRequested && _onProgress != null)
                {
                    // The first processed file starts the stopwatch and reports at once; after
                    // that a report is sent only when more than 1000 ms have passed, and Restart
                    // begins the next interval.
                    if (!_lastProgressUpdate.IsRunning)
                    {
                        _lastProgressUpdate.Start();
                        _onProgress.Invoke(this);
                    }
                    else
                    {
                        if (_lastProgressUpdate.ElapsedMilliseconds > 1000)
                        {
                            _lastProgressUpdate.Restart();
                            _onProgress.Invoke(this);
                        }
                    }
                }

                // Read some bytes to calculate eligibility tests.
                string fullFileName = null;

                _cancellationToken.ThrowIfCancellationRequested();
                // Test for backend compression.
                if (size >= DEDUP_PAGE_SIZE)
                {
                    // Files smaller than one dedup page (4096 bytes) skip the backend test. The
                    // whole test runs under _testForBackendLock, so only one file is tested at a
                    // time and other threads wait here; the status check inside the lock stops
                    // testing once a final state is set.
                    lock (_testForBackendLock)
                    {
                        if (_backendCompressionTestStatus == BACKEND_COMPRESSION_TEST_STATUS.TESTING)
                        {
                            try
                            {
                                fullFileName = Path.Combine(parentFolderPath, win32_find_data.Data.cFileName);
                                bool forceFail;
                                // forceFail reports a failure inside the test and is folded into
                                // this file's error flag.
                                TestForBackendCompression(fullFileName, size, out forceFail);
                                error |= forceFail;
                            }
                            catch (ArgumentException)
                            {
                                // An ArgumentException, such as from Path.Combine on a name with
                                // illegal characters, counts the file as an error and skips the
                                // backend test for it.
                                _logger.Warn($"Ignoring path with illegal characters for Windows: \"{win32_find_data.Data.cFileName}\".");
                                error = true;
                            }
                        }
                    }
                }

                // Decided under the lock, but the sampling itself runs outside it so several
                // threads can compress files at once.
                bool doTestForComp = false;

                _cancellationToken.ThrowIfCancellationRequested();
                // Test for compressibility.
                if (size >= MIN_COMPRESSIBILITY_FILE_SIZE)
                {
                    // Files below MIN_COMPRESSIBILITY_FILE_SIZE (8192 bytes) are never sampled and
                    // do not advance the rotation counter.
                    lock (_testForCompressibilityLock)
                    {
                        if (_testForCompressibilityStatus == TEST_FOR_COMPRESSIBILITY_STATUS.TESTING)
                        {
                            // Only want to check if this is coming back as not compressible that way we don't
                            // generate a test error against an encrypted file.  These are all incompressible and we
                            // don't necessarily want to throw an error in this case.
                            if (!(compressedAttribute || encrypted))
                            {
                                // The counter cycles 1, 2, ..., 99, 0 across eligible files; only
                                // files without the compressed or encrypted flags move it, so
                                // flagged files do not shift which files are selected.
                                _fileRotate++;
                                if (_fileRotate == 100)
                                {
                                    _fileRotate = 0;
                                }
                                // Compares against 100 minus the configured percentage; at 10% the
                                // value is 90 and counter values 90 to 99 select 10 files in every
                                // 100.
                                if (_fileRotate >= _compressEveryNFiles)
                                {
                                    doTestForComp = true;
                                }
                            }
                        }
                        else if (_testForCompressibilityErrors >= _maxTestForCompressibilityErrors)
                        {
                            // Reached for each eligible file once testing stopped because errors
                            // hit the maximum; each such file raises a medium-severity warning
                            // with code 301 and is logged.
                            string filePath = Path.Combine(parentFolderPath, win32_find_data.Data.cFileName);
                            _onWarning.Invoke(
                                                    new AssetAdaptorCollectionWarning(
                                                                                        301,
                                                                                        Language.MaximumAttemptsCompressionWarningTitle,
                                                                                        Language.MaximumAttemptsCompressionWarningMessage,
                                                                                        AssetAdaptorCollectionWarningSeverity.Medium,
                                                                                        filePath,
                                                                                        "https://support.example/hc/en-us/articles/20379502126491"
                                                                                    )
                                              );

                            _logger.Warn("Exceeded maximum attempts to test Compression, " + filePath + " skipped");
                        }
                    }
                    // Set only for a file selected while status was TESTING; the test itself runs
                    // without holding the lock.
                    if (doTestForComp)
                    {
                        try
                        {
                            fullFileName = Path.Combine(parentFolderPath, win32_find_data.Data.cFileName);
                            TestFileCompressibility(fullFileName, size);
                        }
                        catch (ArgumentException)
                        {
                            _logger.Warn($"Ignoring path with illegal characters for Windows: \"{win32_find_data.Data.cFileName}\".");
                            error = true;
                        }
                    }
                }


                // Test for de-dup.
                if (_testDeDup && size > 0)
                {
                    // Every non-empty file is sampled for dedup when enabled, with no size minimum
                    // or rotation; the zero-size guard above matches TestForDedup, which throws on
                    // a zero size.
                    try
                    {
                        fullFileName = Path.Combine(parentFolderPath, win32_find_data.Data.cFileName);
                        bool forceFail;
                        TestForDedup(fullFileName, size, out forceFail);
                        error |= forceFail;
                    }
                    catch (ArgumentException)
                    {
                        _logger.Warn($"Ignoring path with illegal characters for Windows: \"{win32_find_data.Data.cFileName}\".");
                        error = true;
                    }
                }

            }
            catch (ArgumentException)
            {
                // Catches any ArgumentException not handled by the inner catches and counts the
                // file as an error.
                _logger.Warn($"Ignoring path with illegal characters for Windows: \"{win32_find_data.Data.cFileName}\".");
                error = true;
            }

            if (error)
            {
                // A file counts once here no matter how many of its tests failed.
                lock (_fileErrorsLock)
                {
                    _fileErrors++;
                }
            }

            return true;
        }

        /// <summary>
        /// Tests for and sets dedup bytes calcualted.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="filesize"></param>
        /// <returns></returns>
        private void TestForDedup(string filename, long filesize, out bool error)
        {
            // Starts false so a read cut short by cancellation reports no error; in that case
            // nothing is counted either.
            error = false;

            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            if (filesize == 0)
            {
                throw new ArgumentException("filesize cannot be zero.");
            }

            try
            {
                // The buffer comes from the static pool built with DEDUP_READ_SIZE and is returned
                // in the finally block, including on the early cancellation return.
                var buffer = _dedupBufferPool.Get();
                var buf = buffer.Buffer;

                try
                {
                    // acc is the total read so far; each Read fills the remaining room, so only
                    // the start of the file, up to one buffer, is hashed and the rest of a larger
                    // file is estimated.
                    int acc = 0;
                    int bytesRead;
                    using (BackupFileReader reader = new BackupFileReader(filename))
                    {
                        do
                        {
                            // Cancellation mid-read returns without counting the file or flagging
                            // an error; the buffer is still released.
                            if (_cancellationToken.IsCancellationRequested)
                            {
                                return;
                            }
                            bytesRead = reader.Read(buf, acc, buf.Length - acc);
                            acc += bytesRead;
                        }
                        while (bytesRead > 0);
                    }

                    // A file that yields no bytes is left out of every dedup total.
                    if (acc > 0)
                    {
                        Interlocked.Increment(ref FilesReadDedup);
                        int distinctPages = 0;
                        // pages counts only whole pages, while the loop below also hashes a
                        // trailing partial page: for acc 10000, pages is 2 but three hashes are
                        // made, over 4096, 4096 and 1808 bytes.
                        int pages = acc / DEDUP_PAGE_SIZE;

                        List<UInt32> hashes = new List<UInt32>();

                        // Each page and the final shorter remainder is hashed with 32-bit Murmur3
                        // and collected before the shared table is touched.
                        for (int idx = 0; idx < acc; idx += DEDUP_PAGE_SIZE)
                        {
                            int len = DEDUP_PAGE_SIZE;
                            if (len + idx > acc)
                            {
                                len = acc - idx;
                            }
                            var pageHash = Murmur3_32.Hash(buf, idx, len);
                            hashes.Add(pageHash);
                        }

                        // _hashSetLock is static, so access to the dedup table is serialized
                        // across every TargetPath instance.
                        lock (_hashSetLock)
                        {
                            // The result is the number of hashes for which ContainsOrAdd returned
                            // true.
                            distinctPages = TestAndAddHashes(hashes);
                        }

                        lock (_dedupLock)
                        {
                            // The file size, not the bytes read, is added to the test size, so
                            // large files count in full.
                            _filesTestedForDeDup++;
                            _dedupTestSize += filesize;

                            // When at least one page is counted, the fraction scales the counted
                            // pages against the bytes read: acc 40960 (10 pages) with 4 counted
                            // pages gives 0.4, and a 40960-byte file adds 40960 - 16384 = 24576 to
                            // the estimate.
                            if (distinctPages > 0)
                            {
                                // Stays 1, adding nothing, when the counted pages are not fewer
                                // than the whole-page count, for example a 1000-byte file whose
                                // only page is partial.
                                double percentUnique = 1;
                                if (distinctPages < pages)
                                {
                                    percentUnique = ((double)(distinctPages * DEDUP_PAGE_SIZE) / acc);
                                }

                                // Large files scale the fraction down, which raises the estimate:
                                // over 10 TiB by 0.125, over 10 GiB by 0.25, over 640 MiB by 0.5.
                                // A 1 GiB file with fraction 0.4 becomes 0.2 and adds about 0.8
                                // GiB.
                                if (filesize > 10L * 1024 * 1024 * 1024 * 1024)
                                {
                                    percentUnique *= 0.125; // Estimate off match for files we didn't test fully
                                }
                                else if (filesize > 10L * 1024 * 1024 * 1024) // Estimate off match for files we didn't test fully
                                {
                                    percentUnique *= 0.25;
                                }
                                else if (filesize > 640L * 1024 * 1024)
                                {
                                    percentUnique *= 0.5;
                                }
                                if (percentUnique > 1)
                                {
                                    percentUnique = 1;
                                }

                                // Adds the part of the file not treated as unique; the cast to
                                // long truncates toward zero.
                                _dedupEstimate += filesize - (long)(percentUnique * filesize);
                            }
                            else
                            {
                                // With no counted pages the whole file size is added to the
                                // estimate.
                                _dedupEstimate += filesize;
                            }
                        }

                    }
                }
                finally
                {
                    _dedupBufferPool.Release(buffer);
                }
            }

            // Anticipated exceptions.
            catch (Exception)
            {
                // Any failure in the read or the hashing, such as an unreadable file, is counted
                // once in _testForDedupErrors and reported to ProcessFile through error.
                lock (_dedupLock)
                {
                    _testForDedupErrors++;
                    error = true;
                }
            }
        }

        /// <summary>
        /// Static, so it guards the dedup table across every instance, not just this one.
        /// </summary>
        private static readonly object _hashSetLock = new object();

        /// <summary>
        /// Counts how many hashes the shared table's ContainsOrAdd returns true for, passing every
        /// hash to it; the caller holds _hashSetLock. Reading Value creates the lazy table on first
        /// use.
        /// </summary>
        private int TestAndAddHashes(IEnumerable<UInt32> hashes)
        {
            if (hashes == null)
            {
                throw new ArgumentNullException("hashes");
            }

            // An empty sequence returns 0 without touching _dedupTable, so the lazy table is not
            // created for it.
            if (!hashes.Any())
            {
                return 0;
            }

            int count = 0;
            foreach (var hash in hashes)
            {
                if (_dedupTable.Value.ContainsOrAdd(hash))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Tests for backend compression.
        /// </summary>
        /// <param name="filename"></param>
        private void TestForBackendCompression(string filename, long reportedSize, out bool error)
        {
            // Only the catch block sets error; a read that finds no size difference is not an
            // error.
            error = false;
            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            if (reportedSize == 0)
            {
                throw new ArgumentException("reportedSize cannot be zero.");
            }

            _logger.Info($"Testing file for backend compression: {filename}");

            // The caller in ProcessFile already holds this lock; Monitor locks are re-entrant, so
            // the nested locks here succeed on the same thread.
            lock (_testForBackendLock)
            {
                // Every call counts as an attempt, including ones that later fail; the
                // no-compression verdict needs 32 attempts.
                _backendCompressionTestAttempts++;
            }

            // We're gonna try a different method.  If the size reported is much smaller than we can read from file
            // then we have backend compression.
            try
            {
                using (BackupFileReader reader = new BackupFileReader(filename))
                {
                    // GetFileSizeBySeek gives the size found by seeking through the file, compared
                    // here with reportedSize from the directory entry.
                    long fileSize = reader.GetFileSizeBySeek();

                    bool noDifference = false;
                    if (fileSize > reportedSize)
                    {
                        // Relative growth test: reported 1000 bytes with 1300 found gives 300/1000
                        // = 0.3, at least 0.25, so backend compression is flagged; 1200 found
                        // gives 0.2 and counts as no difference.
                        if ((((double)(fileSize - reportedSize)) / ((double)(reportedSize))) >= BACKEND_COMPRESSION_DIFF_THRESHOLD)
                        {
                            _logger.Warn(String.Format("File {0} reported {1} bytes is really {2} bytes in size.  Flagging this system as having backend file compression.",
                                                        filename, reportedSize, fileSize));
                            lock (_testForBackendLock)
                            {
                                // Once set, the status check in ProcessFile stops all further
                                // backend tests for this path.
                                _backendCompressionTestStatus = BACKEND_COMPRESSION_TEST_STATUS.TESTING_COMPLETE_BACKEND_COMPRESSION_DETECTED;
                            }
                        }
                        else
                        {
                            // We need to keep going, still within a possible threshold call for errors.
                            noDifference = true;
                        }
                    }
                    else
                    {
                        // We need to keep going, probably just got a sparse file.
                        noDifference = true;
                    }

                    // After a no-difference result, testing ends only once the attempt count
                    // reaches _maxBackendCompressionTestAttempts; otherwise the next eligible file
                    // is tested.
                    if (noDifference)
                    {
                        _logger.Info(String.Format("No backend compression detected for file {0}", filename));
                        lock (_testForBackendLock)
                        {
                            if (_backendCompressionTestAttempts >= _maxBackendCompressionTestAttempts)
                            {
                                _logger.Info(String.Format("No backend compression detected for the path {0}", RootPath.Path));
                                _backendCompressionTestStatus = BACKEND_COMPRESSION_TEST_STATUS.TESTING_COMPLETE_NO_BACKEND_COMPRESSION;
                            }
                        }
                    }
                }
            }
            // Basically we just want to recover if we happen to hit a file we can't read for whatever reason.
            catch (Exception e)
            {
                // Failures are logged at info level and counted; after 32 of them the test stops
                // with TESTING_STOPPED_FAILED, which Scan copies into the collection.
                _logger.Info(String.Format("{0} encountered when testing file for backend compression: {1}", e.GetType().Name, e.Message));
                lock (_testForBackendLock)
                {
                    _backendCompressionTestErrors++;
                    if (_backendCompressionTestErrors >= _maxBackendCompressionTestAttempts)
                    {
                        _logger.Warn("Too many errors attempting to test for backend compression on path: " + RootPath.Path);
                        _backendCompressionTestStatus = BACKEND_COMPRESSION_TEST_STATUS.TESTING_STOPPED_FAILED;
                    }
                    error = true;
                }
            }
        }

        /// <summary>
        /// Tests how well a file would compress.
        /// </summary>
        /// <param name="filename"></param>
        private void TestFileCompressibility(string filename, long filesize)
        {
            _cancellationToken.ThrowIfCancellationRequested();

            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            try
            {
                // The file is opened before a buffer is taken; if opening throws, the catch below
                // counts a test error without touching the pools.
                using (BackupFileReader reader = new BackupFileReader(filename))
                {
                    var buffer = _compressibilityBufferPool.Get();

                    byte[] buf = buffer.Buffer;

                    try
                    {
                        // Fills the pooled buffer from the start of the file until a read returns
                        // no bytes; for files larger than the buffer only the first buffer's worth
                        // is sampled.
                        int acc = 0;
                        int bytesRead;
                        do
                        {
                            // Cancellation here returns without counting; both finally blocks
                            // still release their buffers.
                            if (_cancellationToken.IsCancellationRequested)
                            {
                                return;
                            }
                            bytesRead = reader.Read(buf, acc, buf.Length - acc);
                            acc += bytesRead;
                        }
                        while (bytesRead > 0);

                        if (acc > 0)
                        {
                            Interlocked.Increment(ref FilesReadComp);

                            lock (_lock)
                            {
                                TotalBytesReadForCompression += acc;
                            }

                            // The MemoryStream wraps a fixed pooled array and cannot grow; if
                            // deflate output would not fit, the write throws and the outer catch
                            // counts a test error.
                            var buffer3 = _compressibilityMemoryStreamBufferPool.Get();
                            try
                            {
                                using (MemoryStream ms = new MemoryStream(buffer3.Buffer))
                                {
                                    // leaveOpen is true so the MemoryStream stays usable after
                                    // Close flushes the final deflate block; its Position is then
                                    // the compressed length.
                                    using (DeflateStream deflate = new DeflateStream(ms, CompressionLevel.Optimal, true))
                                    {
                                        deflate.Write(buf, 0, acc);
                                        deflate.Flush();
                                        deflate.Close();
                                        int compressedLength = (int)ms.Position;
                                        // Only output smaller than the sample counts as
                                        // compression; equal or larger output goes to the else
                                        // branch and the file is treated as incompressible.
                                        if (compressedLength < acc)
                                        {

                                            lock (_testForCompressibilityLock)
                                            {
                                                _filesTestedForCompressibility++;
                                                // The full file size is added to the tested total
                                                // even when only part of the file was read.
                                                _compressibilityTestSize += filesize;
                                                // When the whole file was read, the exact compressed
                                                // length is added.
                                                if (acc >= filesize)
                                                {
                                                    _compressedTestSize += compressedLength;
                                                }
                                                else
                                                {
                                                    // Partial reads extrapolate: the saving on the
                                                    // sample is divided by 6 above 15 TiB, 3 above 15
                                                    // GiB, 1.5 above 960 MiB. Example: 15 MiB read
                                                    // compressing to 5 MiB gives 0.667; for a 2 GiB file
                                                    // this becomes 0.444 and adds 2147483648 - 954437176
                                                    // = 1193046472 bytes.
                                                    double percentCompressed = 1 - ((double)compressedLength / acc);

                                                    if (filesize > 15L * 1024 * 1024 * 1024 * 1024) // Estimate off match for files we didn't test fully
                                                    {
                                                        percentCompressed /= 6;
                                                    }
                                                    else if (filesize > 15L * 1024 * 1024 * 1024) // Estimate off match for files we didn't test fully
                                                    {
                                                        percentCompressed /= 3;
                                                    }
                                                    else if (filesize > 960L * 1024 * 1024)
                                                    {
                                                        percentCompressed /= 1.5;
                                                    }

                                                    _compressedTestSize += filesize - (long)(percentCompressed * filesize);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Incompressible samples add the file size to both
                                            // totals, giving that file a ratio of 1.
                                            lock (_testForCompressibilityLock)
                                            {
                                                _filesTestedForCompressibility++;
                                                _compressedTestSize += filesize;
                                                _compressibilityTestSize += filesize;
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                _compressibilityMemoryStreamBufferPool.Release(buffer3);
                            }
                        }
                    }
                    finally
                    {
                        _compressibilityBufferPool.Release(buffer);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure raised while cancellation is requested is rethrown as cancellation
                // rather than counted.
                _cancellationToken.ThrowIfCancellationRequested();
                _logger.Info($"Compressibility test read failed with {e.GetType().Name} for file {filename}");
                lock (_testForCompressibilityLock)
                {
                    // Errors are counted under the same lock that guards the status; at 1024
                    // errors the status leaves TESTING, so ProcessFile stops sampling and starts
                    // warning instead.
                    _testForCompressibilityErrors++;
                    if (_testForCompressibilityErrors >= _maxTestForCompressibilityErrors)
                    {
                        _logger.Info("Maximum threshold of test for compressibility errors reached.  Discontinuing.");
                        _testForCompressibilityStatus = TEST_FOR_COMPRESSIBILITY_STATUS.TESTING_STOPPED_FAILED;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the Inode for a directory.
        /// </summary>
        /// <param name="directory">The directory to collect Inode on.</param>
        /// <returns>True if successful, false otherwise.</returns>
        private bool GetDirectoryFileIdInfo(string directory, IntPtr fileIdInfo)
        {
            // Writes the directory's FILE_ID_INFO, a volume serial number followed by a 128-bit
            // file ID in 24 bytes, into the caller's unmanaged buffer and returns true; on failure
            // it logs and returns false, and TraverseFileSystem then switches to fallback hashing
            // for the rest of the scan.
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }

            // Zero access rights only read metadata; backup semantics are needed to open a
            // directory handle, and the share flags let other processes keep using the directory.
            IntPtr fileHandle = Kernel32.CreateFileW(directory, Kernel32.FileAccess.Zero /* read attributes only */, Kernel32.FileShare.Read | Kernel32.FileShare.Write | Kernel32.FileShare.Delete,
                                                        IntPtr.Zero, Kernel32.FileMode.OpenExisting, Kernel32.FileAttributes.BackupSemantics, IntPtr.Zero);

            if (fileHandle == Kernel32.INVALID_HANDLE_VALUE)
            {
                // The shared error count is post-incremented under its lock, and the value before
                // the increment picks the log level: 0 to 499 log a warning, 500 logs a final
                // warning, later ones log at debug.
                int tmp = 0;
                lock (_getFileInformationByHandleErrorsLock)
                {
                    tmp = _getFileInformationByHandleErrors++;
                }

                if (tmp < 500)
                {
                    _logger.Warn($"Opening file for meta read failed for directory: {directory}");
                }
                else if (tmp == 500)
                {
                    _logger.Warn($"Opening file for meta read failed for directory: {directory}.  No more errors will be logged for this target path.");
                }
                else
                {
                    _logger.Debug($"Opening file for meta read failed for directory: {directory}.");
                }

                return false;
            }
            try
            {
                // A nonzero return means success; the handle is closed in finally on both
                // outcomes.
                if (0 != Kernel32.GetFileInformationByHandleEx(fileHandle, Kernel32.FILE_INFO_BY_HANDLE_CLASS.FileIdInfo, fileIdInfo, 24))
                {
                    return true;
                }
                int tmp = 0;
                lock (_getFileInformationByHandleErrorsLock)
                {
                    tmp = _getFileInformationByHandleErrors++;
                }

                if (tmp < 500)
                {
                    _logger.Warn($"GetFileInformationByHandleEx failed for directory: {directory}");
                }
                else if (tmp == 500)
                {
                    _logger.Warn($"GetFileInformationByHandleEx failed for directory: {directory}.  No more errors will be logged for this target path.");
                }
                else
                {
                    _logger.Debug($"GetFileInformationByHandleEx failed for directory: {directory}.");
                }
                return false;
            }
            finally
            {
                Kernel32.CloseHandle(fileHandle);
            }
        }


        /// <summary>
        /// Collects information about a file.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="fileInfoStruct"></param>
        /// <returns></returns>
        private bool GetFileInfo(string filename, ref Kernel32.BY_HANDLE_FILE_INFORMATION fileInfoStruct, bool isDirectory)
        {
            // Fills BY_HANDLE_FILE_INFORMATION for a path; TraverseFileSystem hashes its file
            // index and volume serial number to identify directories in fallback mode.
            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            // Directories are opened with backup semantics, which a directory handle needs; files
            // use the normal attribute.
            IntPtr fileHandle = Kernel32.CreateFileW(filename, Kernel32.FileAccess.Zero /* read attributes only */, Kernel32.FileShare.Read | Kernel32.FileShare.Write | Kernel32.FileShare.Delete,
                                                        IntPtr.Zero, Kernel32.FileMode.OpenExisting, (Kernel32.FileAttributes)(isDirectory ? (uint)Kernel32.FileAttributes.BackupSemantics : (uint)Kernel32.FileAttributes.Normal), IntPtr.Zero);

            if (fileHandle == Kernel32.INVALID_HANDLE_VALUE)
            {
                int tmp = 0;
                lock (_getFileInformationByHandleErrorsLock)
                {
                    tmp = _getFileInformationByHandleErrors++;
                }
                // Access denied raises a low-severity warning with code 300 and a log line on
                // every occurrence, while other open failures share the 500-message log limit; the
                // shared counter is incremented in both cases.
                uint last = Kernel32.GetLastError();
                if (last == Kernel32.ERROR_ACCESS_DENIED)
                {

                    _onWarning.Invoke(
                                        new AssetAdaptorCollectionWarning(
                                                                        300,
                                                                        Language.AccessDeniedWarningTitle,
                                                                        Language.AccessDeniedWarningMessage,
                                                                        AssetAdaptorCollectionWarningSeverity.Low,
                                                                        filename,
                                                                        "https://support.example/hc/en-us/articles/20379491111323"
                                                                  )
                                     );
                    _logger.Warn("Access Error: " + filename);
                    return false;
                }
                else
                {
                    if (tmp < 500)
                    {
                        _logger.Warn($"Opening file for meta read failed for file: {filename}");
                    }
                    else if (tmp == 500)
                    {
                        _logger.Warn($"Opening file for meta read failed for file: {filename}.  No more errors will be logged for this target path.");
                    }
                    else
                    {
                        _logger.Debug($"Opening file for meta read failed for file: {filename}");
                    }
                    return false;
                }
            }

            try
            {
                // A nonzero return is success; otherwise the failure is counted and logged under
                // the same limit.
                if (0 != Kernel32.GetFileInformationByHandle(fileHandle, ref fileInfoStruct))
                {
                    return true;
                }

                // Else
                int tmp = 0;
                lock (_getFileInformationByHandleErrorsLock)
                {
                    tmp = _getFileInformationByHandleErrors++;
                }

                if (tmp < 500)
                {
                    _logger.Warn($"GetFileInformationByHandle failed for path: {filename}");
                }
                else if (tmp == 500)
                {
                    _logger.Warn($"GetFileInformationByHandle failed for path: {filename}.  No more errors will be logged for this target path.");
                }
                else
                {
                    _logger.Debug($"GetFileInformationByHandle failed for path: {filename}");
                }
                return false;
            }
            finally
            {
                Kernel32.CloseHandle(fileHandle);
            }
        }

        /// <summary>
        /// Pops a wrapper from the singly linked free list, or allocates a new one when the list is
        /// empty; clearing Next detaches the popped node from the list.
        /// </summary>
        private Win32_Find_Data_Wrapper GetFind()
        {
            lock (_findlock)
            {
                if (_findDataCache == null)
                {
                    return new Win32_Find_Data_Wrapper();
                }

                Win32_Find_Data_Wrapper ret = _findDataCache;
                _findDataCache = ret.Next;
                ret.Next = null;
                return ret;
            }
        }

        /// <summary>
        /// Clears the name and attribute fields, then pushes the wrapper back on the free list
        /// under _findlock; wrappers are reused across every traversal running for this instance.
        /// </summary>
        private void ReleaseFind(Win32_Find_Data_Wrapper find)
        {
            find.Data.dwFileAttributes = 0;
            find.Data.cFileName = null;
            find.Data.cAlternateFileName = null;
            find.Next = null;
            lock (_findlock)
            {
                find.Next = _findDataCache;
                _findDataCache = find;
            }
        }

        /// <summary>
        /// Boxes a WIN32_FIND_DATA so it can be reused and chained through Next, both on the free
        /// list and on a directory's list of parked files.
        /// </summary>
        private class Win32_Find_Data_Wrapper
        {
            public Kernel32.WIN32_FIND_DATA Data;
            public Win32_Find_Data_Wrapper Next;
        }

        /// <summary>
        /// Node of the directory tree being walked; Parent links let TestHash check ancestors for a
        /// repeated hash.
        /// </summary>
        private class DirectoryDescriptor
        {
            public readonly string Path;
            public readonly string Name;
            public readonly DirectoryDescriptor Parent;
            // This is to aid detecting file systems where the special files are at a different location
            // because the root folder has been mounted off a subdirectory.  In that case
            // we just skip the folder.
            public bool LooksLikeRoot = false;

            /// <summary>
            /// Starts as the directory's identity hash and, in fallback mode, is mixed with hashes
            /// of each entry's times and name and each child's identity.
            /// </summary>
            public uint Hash;
            /// <summary>
            /// Identity hash from the file system ID; zero means not yet computed, which makes the
            /// fallback path fetch it.
            /// </summary>
            public uint DirInodeHash;
            /// <summary>
            /// Created on demand; a directory that passes the fallback duplicate test records its
            /// own final Hash here.
            /// </summary>
            public HashSet<uint> DirHashes;

            public DirectoryDescriptor(DirectoryDescriptor parent, string path, string name)
            {
                if (path == null)
                {
                    throw new ArgumentNullException("path");
                }
                if (name == null)
                {
                    throw new ArgumentNullException("name");
                }

                Parent = parent;
                Path = path;
                Name = name;
            }

            public override string ToString()
            {
                return Path;
            }

            /// <summary>
            /// Walks from this node up to the root, returning true if the hash is recorded on any
            /// of them, which marks a directory whose hash repeats one on itself or an ancestor.
            /// </summary>
            public bool TestHash(uint hash)
            {
                DirectoryDescriptor current = this;
                while (current != null)
                {
                    if (current.DirHashes != null && current.DirHashes.Contains(hash))
                    {
                        return true;
                    }

                    current = current.Parent;
                }

                return false;
            }
        }

        /// <summary>
        /// Identity hashes of every directory visited in primary mode, shared by all parallel
        /// traversals of this instance and guarded by _hashlock.
        /// </summary>
        private HashSet<uint> _directoryHashes = new HashSet<uint>();
        private object _hashlock = new object();

        /// <summary>
        /// Main file reader.
        /// </summary>
        /// <param name="dir"></param>
        private void TraverseFileSystem(DirectoryDescriptor dir)
        {
            // Walks the tree under dir: a directory with one child continues on the local stack,
            // while one with two or more children hands them to Parallel.ForEach, each branch
            // running its own call with its own stack and unmanaged buffer.
            if (dir == null)
            {
                throw new ArgumentNullException("dir");
            }

            if (_cancellationToken.IsCancellationRequested)
            {
                return;
            }


            // find is the wrapper reused for each FindFirstFile and FindNextFile result; list
            // holds files parked in fallback mode until their directory passes the duplicate test.
            Win32_Find_Data_Wrapper find = GetFind();
            Win32_Find_Data_Wrapper list = null;

            // tmp receives BY_HANDLE_FILE_INFORMATION in fallback mode; _fileIdInfo is a 24-byte
            // unmanaged buffer for FILE_ID_INFO, allocated on first use and freed in finally.
            Kernel32.BY_HANDLE_FILE_INFORMATION tmp = new Kernel32.BY_HANDLE_FILE_INFORMATION();
            IntPtr _fileIdInfo = IntPtr.Zero;
            byte[] _fileIdBuffer = null;

            Stack<DirectoryDescriptor> dirStack = new Stack<DirectoryDescriptor>();
            dirStack.Push(dir);

            try
            {
                while (dirStack.Count > 0)
                {
                    _cancellationToken.ThrowIfCancellationRequested();

                    // During the busy window each directory waits 100 ms before it is read.
                    if (IsBusyPeriod())
                    {
                        Thread.Sleep(100);
                    }

                    if (_cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Names .snapshot and ~snapshot are matched case-sensitively; such folders and
                    // everything below them are skipped.
                    DirectoryDescriptor currentDir = dirStack.Pop();

                    // Skipping snapshot folders
                    if (currentDir.Name.Equals(".snapshot", StringComparison.InvariantCulture)
                        || currentDir.Name.Equals("~snapshot", StringComparison.InvariantCulture))
                    {
                        _logger.Debug($"Ignoring folder {currentDir.Path} as it is a snapshot folder.");
                        continue;
                    }

                    // dirs collects subdirectories seen in this listing; pdirs holds those that
                    // pass the name filters and will be traversed.
                    Queue<DirectoryDescriptor> dirs = new Queue<DirectoryDescriptor>(64);
                    Queue<DirectoryDescriptor> pdirs = new Queue<DirectoryDescriptor>(64);

                    // Once any FILE_ID_INFO query fails, the instance-wide flag switches every
                    // traversal, parallel ones included, to fallback hashing for the rest of the
                    // scan.
                    if (!_getFileInfoByHandleExFailed)
                    {
                        if (_fileIdInfo == IntPtr.Zero)
                        {
                            _fileIdInfo = Marshal.AllocHGlobal(24);
                        }

                        if (!GetDirectoryFileIdInfo(currentDir.Path, _fileIdInfo))
                        {
                            _getFileInfoByHandleExFailed = true;
                            _logger.Info($"Getting the directory file ID using GetFileInfoByHandleEx() failed for target path {RootPath.Path}.  Using older method.");
                        }
                    }

                    if (_getFileInfoByHandleExFailed)
                    {
                        // In fallback mode only the starting directory needs its identity fetched
                        // here; children already got DirInodeHash when their parent was listed,
                        // and zero marks it missing.
                        if (currentDir.DirInodeHash == 0 && GetFileInfo(currentDir.Path, ref tmp, true))
                        {
                            currentDir.DirInodeHash = Murmur3_32.Hash(tmp.FileIndexHigh, tmp.FileIndexLow, tmp.VolumeSerialNumber);
                            currentDir.Hash = currentDir.DirInodeHash;
                        }
                    }
                    else
                    {
                        if (_fileIdBuffer == null)
                        {
                            _fileIdBuffer = new byte[24];
                        }

                        // Only the first 12 bytes, the volume serial number and the first four
                        // bytes of the file ID, feed the hash.
                        Marshal.Copy(_fileIdInfo, _fileIdBuffer, 0, 12);

                        uint crc = Murmur3_32.Hash(_fileIdBuffer, 0, 12);
                        currentDir.Hash = crc;
                        currentDir.DirInodeHash = crc;

                        _logger.Debug($"{crc} {currentDir.Path}");

                        // Primary-mode duplicate check: a directory whose identity hash was
                        // already seen anywhere in this scan is skipped before listing, so a
                        // folder reached by a second path is neither counted twice nor walked
                        // again.
                        lock (_hashlock)
                        {
                            if (_directoryHashes.Contains(crc))
                            {
                                _logger.Warn($"Ignoring duplicate path: \"{currentDir.Path}\".");
                                continue;
                            }

                            _directoryHashes.Add(crc);
                        }
                    }

                    // Counts directories that got past the duplicate check.
                    _folders++;

                    string tmpPath = null;
                    // Appending the wildcard makes FindFirstFile list every entry; an
                    // ArgumentException from Path.Combine counts as a directory error and skips
                    // the subtree.
                    try
                    {
                        // Common patterns that cause exceptions in .net but can be read by native api calls.
                        tmpPath = Path.Combine(currentDir.Path, "*");
                    }
                    catch (ArgumentException)
                    {
                        _logger.Warn($"Ignoring path with illegal characters for Windows: \"{currentDir.Path}\".");
                        lock (_dirErrorsLock)
                        {
                            _dirErrors++;
                        }
                        continue; // This means no reading subdirectories
                    }

                    // An unreadable directory counts once in _dirErrors and is skipped with its
                    // subtree.
                    IntPtr file = Kernel32.FindFirstFile(tmpPath, out find.Data);
                    if (file == Kernel32.INVALID_HANDLE_VALUE)
                    {
                        lock (_dirErrorsLock)
                        {
                            _dirErrors++;
                        }
                        continue; // This means no reading subdirectories
                    }

                    // Counts how many of lost+found, dev and proc appear in this listing; all
                    // three together mark the directory as looking like a Linux root.
                    int linuxMounts = 0;
                    try
                    {
                        do
                        {
                            // System-attribute entries, files and directories alike, are skipped.
                            if (find.Data.dwFileAttributes.HasFlag(Kernel32.FileAttributes.System))
                            {
                                _logger.Debug($"Ignoring file {find.Data.cFileName} as it is a System file.");
                                continue;
                            }

                            // Tier like remote file.
                            if (find.Data.dwFileAttributes.HasFlag(Kernel32.FileAttributes.OpenNoRecall) ||
                                find.Data.dwFileAttributes.HasFlag(Kernel32.FileAttributes.RecallOnDataAccess) ||
                                find.Data.dwFileAttributes.HasFlag(Kernel32.FileAttributes.RecallOnOpen))
                            {
                                _logger.Debug($"Ignoring file {find.Data.cFileName} as it is not fully present locally (remote file).");
                                continue;
                            }

                            if (find.Data.dwFileAttributes.HasFlag(Kernel32.FileAttributes.Directory))
                            {
                                string name = find.Data.cFileName;
                                // The . and .. entries are skipped so the current and parent
                                // directories are not queued again.
                                if (name.Equals(".", StringComparison.InvariantCulture)
                                    || name.Equals("..", StringComparison.InvariantCulture))
                                {
                                    continue;
                                }

                                // Fallback mode hashes each entry's low timestamp words and its
                                // UTF-8 name, seeding the name hash with the running Hash, then
                                // replaces Hash with their XOR, so the final value depends on
                                // every entry and their order.
                                if (_getFileInfoByHandleExFailed)
                                {
                                    uint f = 0;
                                    uint f2 = 0;
                                    f = Murmur3_32.Hash(find.Data.ftCreationTime.DateTimeLow, find.Data.ftLastAccessTime.DateTimeLow, find.Data.ftLastWriteTime.DateTimeLow);
                                    // Using a simple name hash rather than opening the file to get its FileID, softlinks can slow things to a crawl
                                    // and when things don't work quite right can lead to problems.
                                    byte[] nameBytes = Encoding.UTF8.GetBytes(find.Data.cFileName);
                                    f2 = Murmur3_32.Hash(nameBytes, 0, nameBytes.Length, currentDir.Hash);
                                    currentDir.Hash = f ^ f2;
                                    // Mix the two inode options together
                                    currentDir.Hash = f ^ f2;
                                }

                                // Names are matched exactly and case-sensitively; a name occurs at
                                // most once per listing, so the count reaches 3 only when all
                                // three are present.
                                if (name.Equals("lost+found", StringComparison.InvariantCulture)) linuxMounts++;
                                else if (name.Equals("dev", StringComparison.InvariantCulture)) linuxMounts++;
                                else if (name.Equals("proc", StringComparison.InvariantCulture)) linuxMounts++;

                                // Put on the queue to process
                                DirectoryDescriptor path = null;
                                try
                                {
                                    // A path that Path.Combine rejects is logged and the
                                    // subdirectory is skipped without counting a directory error.
                                    path = new DirectoryDescriptor(currentDir, Path.Combine(currentDir.Path, name), name);
                                }
                                catch (ArgumentException)
                                {
                                    // Path too long or illegal characters in the path
                                    _logger.Warn($"Ignoring path with illegal characters for Windows: \"{currentDir.Path}\".");
                                    continue;
                                }

                                dirs.Enqueue(path);
                            }
                            else
                            {
                                // In fallback mode files are not processed yet: the wrapper is
                                // pushed onto list and a fresh one taken, because the directory
                                // may still turn out to be a duplicate.
                                if (_getFileInfoByHandleExFailed)
                                {
                                    uint f = 0;
                                    uint f2 = 0;
                                    f = Murmur3_32.Hash(find.Data.ftCreationTime.DateTimeLow, find.Data.ftLastAccessTime.DateTimeLow, find.Data.ftLastWriteTime.DateTimeLow);
                                    // Using a simple name hash rather than opening the file to get its FileID, softlinks can slow things to a crawl
                                    // and when things don't work quite right can lead to problems.
                                    byte[] nameBytes = Encoding.UTF8.GetBytes(find.Data.cFileName);
                                    f2 = Murmur3_32.Hash(nameBytes, 0, nameBytes.Length, currentDir.Hash);
                                    // Mix the two inode options together
                                    currentDir.Hash = f ^ f2;

                                    // Process the file later (kind of a kludge)
                                    find.Next = list;
                                    list = find;
                                    find = GetFind();
                                }
                                else
                                {
                                    // In primary mode the duplicate check has already passed, so
                                    // files are processed straight from the listing; cancellation
                                    // ends the listing loop.
                                    if (_cancellationToken.IsCancellationRequested)
                                    {
                                        break;
                                    }

                                    // Per-file busy sleep: 1000 ms when dedup is on, 500 ms when
                                    // compressibility sampling is active, 100 ms otherwise.
                                    if (IsBusyPeriod())
                                    {
                                        if (_testDeDup)
                                        {
                                            Thread.Sleep(1000);
                                        }
                                        else if (_testForCompressibilityStatus == TEST_FOR_COMPRESSIBILITY_STATUS.TESTING)
                                        {
                                            Thread.Sleep(500);
                                        }
                                        else
                                        {
                                            Thread.Sleep(100);
                                        }
                                    }


                                    ProcessFile(find, currentDir.Path);
                                }

                            }
                            // Throws between entries so cancellation stops the listing; FindClose
                            // in finally still runs.
                            _cancellationToken.ThrowIfCancellationRequested();
                        } while (Kernel32.FindNextFile(file, out find.Data));

                    }
                    finally
                    {
                        Kernel32.FindClose(file);
                    }

                    currentDir.LooksLikeRoot = (linuxMounts == 3);

                    // Handle sub directories
                    foreach (var path in dirs)
                    {
                        if (_cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        // Lost+found is purely linux and has no important symlinks, this makes this test faster.
                        if (path.Name.Equals("lost+found", StringComparison.InvariantCulture) || path.Name.Equals("dosdevices", StringComparison.InvariantCulture))
                        {
                            // lost+found and dosdevices subdirectories are skipped in every
                            // directory, not only in Linux-like roots.
                            _logger.Debug($"Ignoring directory {path.Path}");
                            continue;
                        }

                        // Inside a directory that looks like a Linux root, dev, proc and sys are
                        // skipped as well.
                        if (currentDir.LooksLikeRoot)
                        {
                            if (path.Name.Equals("dev", StringComparison.InvariantCulture))
                            {
                                _logger.Debug($"Ignoring directory {path.Path} because this looks like linux /root/dev.");
                                continue;
                            }
                            if (path.Name.Equals("proc", StringComparison.InvariantCulture))
                            {
                                _logger.Debug($"Ignoring directory {path.Path} because this looks like linux /root/proc.");
                                continue;
                            }
                            if (path.Name.Equals("sys", StringComparison.InvariantCulture))
                            {
                                _logger.Debug($"Ignoring directory {path.Path} because this looks like linux /root/sys.");
                                continue;
                            }
                        }

                        // Fallback mode fetches each child's identity now, stores it for the
                        // child's own pass, and XORs it into the parent's Hash; a child whose
                        // lookup fails keeps DirInodeHash zero and leaves the parent's Hash
                        // unchanged.
                        if (_getFileInfoByHandleExFailed)
                        {
                            if (GetFileInfo(path.Path, ref tmp, true))
                            {
                                path.DirInodeHash = Murmur3_32.Hash(tmp.FileIndexHigh, tmp.FileIndexLow, tmp.VolumeSerialNumber);
                                path.Hash = path.DirInodeHash;
                                currentDir.Hash = currentDir.Hash ^ path.DirInodeHash;
                            }
                        }
                        pdirs.Enqueue(path);
                    }

                    // Fallback duplicate check: the combined Hash is compared with those recorded
                    // on this directory and its ancestors; a match skips the directory, otherwise
                    // the hash is recorded on this directory.
                    if (_getFileInfoByHandleExFailed)
                    {
                        bool isDuplicate;
                        lock (_hashlock)
                        {
                            isDuplicate = currentDir.TestHash(currentDir.Hash);

                            if (!isDuplicate)
                            {
                                if (currentDir.DirHashes == null)
                                {
                                    currentDir.DirHashes = new HashSet<uint>();
                                }

                                currentDir.DirHashes.Add(currentDir.Hash);
                            }
                        }

                        // Release
                        if (isDuplicate)
                        {
                            _logger.Warn($"Ignoring duplicate path: \"{currentDir.Path}\".");
                            // The parked wrappers go back to the free list without being
                            // processed, and the subdirectories are not visited.
                            Win32_Find_Data_Wrapper parkedFind = list;
                            list = null;
                            while (parkedFind != null)
                            {
                                Win32_Find_Data_Wrapper nextParkedFind = parkedFind.Next;
                                ReleaseFind(parkedFind);
                                parkedFind = nextParkedFind;
                            }

                            continue;
                        }

                        // Process the file list
                        Win32_Find_Data_Wrapper listTmp = list;
                        // list is cleared before processing so the next directory starts with an
                        // empty parked list.
                        list = null;

                        while (listTmp != null)
                        {
                            if (_cancellationToken.IsCancellationRequested)
                            {
                                break;
                            }

                            if (IsBusyPeriod())
                            {
                                if (_testDeDup)
                                {
                                    Thread.Sleep(1000);
                                }
                                else if (_testForCompressibilityStatus == TEST_FOR_COMPRESSIBILITY_STATUS.TESTING)
                                {
                                    Thread.Sleep(500);
                                }
                                else
                                {
                                    Thread.Sleep(100);
                                }
                            }

                            // Each parked entry is processed, then its wrapper is returned to the
                            // free list after Next has been read.
                            ProcessFile(listTmp, currentDir.Path);
                            Win32_Find_Data_Wrapper origTmp = listTmp;
                            listTmp = listTmp.Next;
                            ReleaseFind(origTmp);
                        }
                    }

                    if (_cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Two or more subdirectories run in parallel, each through a recursive call; a
                    // single one is pushed on the local stack and handled by the while loop.
                    if (pdirs.Count > 1)
                    {
                        Parallel.ForEach(pdirs, (subdir, state) =>
                        {
                            if (_cancellationToken.IsCancellationRequested)
                            {
                                // Break stops later iterations from starting but does not end this
                                // one; the recursive call then returns at once because it checks
                                // the token first.
                                state.Break();
                            }

                            // A subdirectory is traversed only when
                            // BlacklistPaths.Instance.CheckPath returns true for its path.
                            if (BlacklistPaths.Instance.CheckPath(subdir.Path))
                            {
                                TraverseFileSystem(subdir);
                            }
                        }
                        );
                    }
                    else
                    {
                        foreach (var subdir in pdirs)
                        {
                            if (_cancellationToken.IsCancellationRequested)
                            {
                                return;
                            }

                            if (BlacklistPaths.Instance.CheckPath(subdir.Path))
                            {
                                dirStack.Push(subdir);
                            }
                        }

                    }
                }
            }
            finally
            {
                // Frees the unmanaged FILE_ID_INFO buffer and returns the current find wrapper to
                // the free list, also on cancellation or exception.
                if (_fileIdInfo != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(_fileIdInfo);
                }

                ReleaseFind(find);
            }
        }

        // This looks to see if the path goes from the device path to the root of the hard drive.  If it does
        // then we want to skip it and count the errors against the parser.

        private bool CheckIfDuplicate(string original, string candidate)
        {
            // Compares the tree under candidate with the tree under original: returns false at the
            // first difference in subdirectory count or name, or in a file's existence, timestamps
            // or size, and returns true once more than 256 entries have been counted or the stack
            // empties.
            Stack<EntryPair> stack = new Stack<EntryPair>();
            stack.Push(new EntryPair(original, candidate));
            int count = 0;

            while (stack.Count > 0)
            {
                EntryPair pair = stack.Pop();
                try
                {
                    // Names are compared position by position in the order
                    // Directory.GetDirectories returns, using String.CompareTo.
                    string[] originalSubdirs = Directory.GetDirectories(pair.Original);
                    string[] candidateSubdirs = Directory.GetDirectories(pair.Candidate);

                    // Check for directory dir count differences
                    if (originalSubdirs.Length != candidateSubdirs.Length)
                    {
                        return false;
                    }

                    // Check that the directory and file names match before we process sizes
                    for (int k = 0; k < originalSubdirs.Length; k++)
                    {
                        // Check for cancellation of this process
                        if (_cancellationToken.IsCancellationRequested)
                        {
                            return false;
                        }

                        // Directory name string does not match
                        if (Path.GetFileName(originalSubdirs[k]).CompareTo(Path.GetFileName(candidateSubdirs[k])) != 0)
                        {
                            return false;
                        }
                    }

                    foreach (string subdir in candidateSubdirs)
                    {
                        bool failFlag;

                        // Check for cancellation of this process
                        if (_cancellationToken.IsCancellationRequested)
                        {
                            return false;
                        }

                        // Only subdirectories for which CheckPath returns true add to the count
                        // and are compared further.
                        if (BlacklistPaths.Instance.CheckPath(subdir))
                        {
                            count++;

                            // More than 256 counted entries ends the check with true.
                            if (count > 256)
                            {
                                return true;
                            }

                            // Save both old/new directory path for later checking
                            try
                            {
                                stack.Push(new EntryPair(Path.Combine(pair.Original, subdir), subdir));
                            }
                            catch (ArgumentException)
                            {
                                // Path too long or illegal characters in the path
                                _logger.Warn($"Ignoring path with illegal characters for Windows: \"{subdir}\".");
                            }
                            string[] files = null;
                            try
                            {
                                // A subdirectory whose files cannot be listed is skipped without
                                // logging.
                                files = Directory.GetFiles(subdir);
                            }
                            catch (Exception) // Some exceptions are too common, no point in logging an error.
                            {
                                continue;
                            }

                            // Trims the file list so the count does not pass 256: with count 250
                            // and 20 files, only the first 6 files are compared.
                            if (count + files.Length > 256)
                            {
                                int newLength = 256 - count;
                                string[] newArr = new string[newLength];
                                Array.Copy(files, newArr, newLength);
                                files = newArr;
                            }


                            // Check file sizes and timestamps
                            if (files.Length >= _minFilesForParallel)
                            {
                                // Large lists are compared in parallel; failFlag starts true, any
                                // mismatch, missing original or exception sets it false, and a
                                // false flag after the loop returns false.
                                failFlag = true;
                                Parallel.ForEach(files, _parallelOptions, file =>
                                {
                                    if (!_cancellationToken.IsCancellationRequested)
                                    {
                                        try
                                        {
                                            // The original file's path is built from
                                            // pair.Original, the subdirectory's name and the
                                            // file's name.
                                            string originalFile = Path.Combine(pair.Original, Path.GetFileName(subdir), Path.GetFileName(file));
                                            try
                                            {
                                                FileInfo originalFileInfo = new FileInfo(originalFile);
                                                // A missing original file means the trees differ.
                                                if (!originalFileInfo.Exists)
                                                {
                                                    failFlag = false;
                                                    return;
                                                }

                                                try
                                                {
                                                    // Creation, last access and last write times must
                                                    // match to the tick, and lengths must be equal.
                                                    FileInfo candidateFileInfo = new FileInfo(file);

                                                    // Check file create timestamp
                                                    if (candidateFileInfo.CreationTimeUtc.Ticks != originalFileInfo.CreationTimeUtc.Ticks)
                                                    {
                                                        failFlag = false;
                                                        return;
                                                    }

                                                    // Check file access timestamp
                                                    if (candidateFileInfo.LastAccessTimeUtc.Ticks != originalFileInfo.LastAccessTimeUtc.Ticks)
                                                    {
                                                        failFlag = false;
                                                        return;
                                                    }

                                                    // Check file last write timestamp
                                                    if (candidateFileInfo.LastWriteTimeUtc.Ticks != originalFileInfo.LastWriteTimeUtc.Ticks)
                                                    {
                                                        failFlag = false;
                                                        return;
                                                    }

                                                    // Check file sizes
                                                    if (candidateFileInfo.Length != originalFileInfo.Length)
                                                    {
                                                        failFlag = false;
                                                        return;
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    failFlag = false;
                                                    return;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                // If reading the original's information throws, the
                                                // candidate's information is refreshed, but the
                                                // result is a mismatch either way.
                                                try
                                                {
                                                    FileInfo candidateFileInfo = new FileInfo(file);

                                                    candidateFileInfo.Refresh();
                                                }
                                                catch (Exception)
                                                {
                                                    failFlag = false;
                                                    return;
                                                }

                                                failFlag = false;
                                                return;
                                            }
                                        }
                                        catch (ArgumentException)
                                        {
                                            // Path too long or illegal characters in the path
                                            _logger.Warn($"Ignoring path with illegal characters for Windows: \"{file}\".");
                                        }
                                    }
                                });

                                if (failFlag)
                                {
                                    // Success, we didn't find a hard drive mounts
                                }
                                else
                                {
                                    return false;
                                }
                            }

                            // Process the files as a single large group
                            else
                            {
                                // Smaller lists are compared one by one, returning false at the
                                // first mismatch.
                                foreach (string file in files)
                                {
                                    // Check for cancellation of this process
                                    if (_cancellationToken.IsCancellationRequested)
                                    {
                                        return false;
                                    }

                                    string originalFile;
                                    try
                                    {
                                        // A path that cannot be combined is logged and the file is
                                        // skipped rather than treated as a mismatch.
                                        originalFile = Path.Combine(pair.Original, Path.GetFileName(subdir), Path.GetFileName(file));
                                    }
                                    catch (ArgumentException)
                                    {
                                        // Path too long or illegal characters in the path
                                        _logger.Warn($"Ignoring path with illegal characters for Windows: \"{file}\".");
                                        continue;
                                    }

                                    try
                                    {
                                        FileInfo originalFileInfo = new FileInfo(originalFile);
                                        if (!originalFileInfo.Exists)
                                        {
                                            return false;
                                        }

                                        try
                                        {
                                            FileInfo candidateFileInfo = new FileInfo(file);

                                            // Check file create timestamp
                                            if (candidateFileInfo.CreationTimeUtc.Ticks != originalFileInfo.CreationTimeUtc.Ticks)
                                            {
                                                return false;
                                            }

                                            // Check file access timestamp
                                            if (candidateFileInfo.LastAccessTimeUtc.Ticks != originalFileInfo.LastAccessTimeUtc.Ticks)
                                            {
                                                return false;
                                            }

                                            // Check file last write timestamp
                                            if (candidateFileInfo.LastWriteTimeUtc.Ticks != originalFileInfo.LastWriteTimeUtc.Ticks)
                                            {
                                                return false;
                                            }

                                            // Check file sizes
                                            if (candidateFileInfo.Length != originalFileInfo.Length)
                                            {
                                                return false;
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            return false;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        try
                                        {
                                            FileInfo candidateFileInfo = new FileInfo(file);

                                            candidateFileInfo.Refresh();
                                        }
                                        catch (Exception)
                                        {
                                            return false;
                                        }

                                        return false;
                                    }
                                }
                            }

                            // Handle timeouts
                            if (_cancellationToken.IsCancellationRequested)
                            {
                                return false;
                            }

                            // See if we have ticked through too many files, holds for files and directories
                            count = count + files.Length;

                            if (count > 256)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (PathTooLongException)
                {
                    // Directory-level failures for a pair are logged and that pair is skipped; the
                    // remaining pairs on the stack are still compared.
                    _logger.Warn($"Path name too long for path: {pair.Candidate}");
                }
                catch (DirectoryNotFoundException)
                {
                    _logger.Warn($"DirectoryNotFoundException for path: {pair.Candidate}");
                }
                catch (SecurityException)
                {
                    _logger.Warn($"SecurityException for path: {pair.Candidate}");
                }
                catch (UnauthorizedAccessException)
                {
                    _logger.Warn($"UnauthorizedAccessException for path: {pair.Candidate}");
                }
                catch (IOException)
                {
                    _logger.Warn($"IOException for path: {pair.Candidate}");
                }
            }
            // Reaching this point means every pair examined matched, so the trees are treated as
            // the same.
            return true;
        }

        // Used for checking for same-drive devicepaths
        private class EntryPair
        {
            /// <summary>
            /// Original and Candidate are the two directory paths compared in one step of
            /// CheckIfDuplicate.
            /// </summary>
            public readonly string Original;
            public readonly string Candidate;

            public EntryPair(string original, string candidate)
            {
                Original = original;
                Candidate = candidate;
            }
        }

        /// <summary>
        /// Shared by GetDirectoryFileIdInfo and GetFileInfo; its value before each increment limits
        /// warnings to the first 500 failures plus one final notice.
        /// </summary>
        private int _getFileInformationByHandleErrors = 0;
        private object _getFileInformationByHandleErrorsLock = new Object();
        /// <summary>
        /// Set to true the first time FILE_ID_INFO cannot be read and never reset, so the rest of
        /// the scan uses BY_HANDLE_FILE_INFORMATION and the name and time hashing.
        /// </summary>
        private bool _getFileInfoByHandleExFailed = false;
    }
    
}
