/*
 * Runs a timed performance-collection session against a list of servers and closes its report
 * afterwards. StartCollectionRun builds a report context from the current configuration and starts
 * report creation. It then uses a periodic timer to keep at most one poll task per target; each
 * task fetches a data frame, pairs it with that server's previous frame and publishes the pair as
 * metrics. Once the configured duration plus a slack interval has elapsed, polling stops,
 * in-flight polls are awaited and the context is returned for a later EndCollectionRun. Every
 * controller result passes through SetLiveUploadConnectionInError, which mirrors the publish
 * outcome into the configuration's live-upload error flag.
 */
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.ServerDiscovery;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using GartaTro.SyvoVel.Controllers;
using GartaTro.SyvoVel.DomainObjects;
using ServiceResult = GartaTro.SyvoVel.DomainObjects.OperationResult;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRun.Impl
{
    public class CollectorRunModel : ICollectorRunModel
    {
        private readonly IServerDiscoveryModel _serverDiscoveryModel;
        private readonly IPerformanceReportController _performanceReportController;
        private readonly IPerformanceDataFrameController _performanceDataFrameController;
        private readonly ISyvoVelConfigModel _syvoVelConfigModel;

        /// <summary>
        /// Gap between a server's first and second poll, so its first publish compares two distinct
        /// frames.
        /// </summary>
        public static readonly TimeSpan FirstDataFrameTimeInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Added to the collection duration before polling stops; a 60 s duration keeps the timer
        /// launching polls for 60.4 s.
        /// </summary>
        public static readonly TimeSpan LastDataFrameSlackTimeInterval = TimeSpan.FromMilliseconds(400);
        /// <summary>
        /// Static, so shared by every instance; it serializes the result and error-flag updates
        /// made by concurrent poll tasks.
        /// </summary>
        private static readonly object Locker = new object();

        public CollectorRunModel(IServerDiscoveryModel serverDiscoveryModel,
            IPerformanceReportController performanceReportController,
            IPerformanceDataFrameController performanceDataFrameController,
            ISyvoVelConfigModel syvoVelConfigModel)
        {
            _serverDiscoveryModel = serverDiscoveryModel;
            _performanceReportController = performanceReportController;
            _performanceDataFrameController = performanceDataFrameController;
            _syvoVelConfigModel = syvoVelConfigModel;
        }

        public ObservableCollection<Server> PhysicalServers => _serverDiscoveryModel.PhysicalServers;

        public async Task<IPerformanceReportContext> StartCollectionRun(List<(Server, Action<bool>)> collectionTargets, CancellationToken cancellationToken)
        {
            // Timeout, period and duration are read once here and stay fixed for the whole run.
            var syvoVelConfig = _syvoVelConfigModel.Configuration.Value;
            var pollingTimeout = syvoVelConfig.CollectionRunPollTimeout;
            var pollingPeriod = syvoVelConfig.CollectionRunPollingPeriod;
            var collectionDuration = syvoVelConfig.CollectionSelectedDuration;
            var performanceReportContext = _performanceReportController.GetPerformanceReportContext(
                syvoVelConfig.StartTime,
                collectionDuration,
                System.IO.Path.Combine(syvoVelConfig.SiokitFilePath, syvoVelConfig.SiokitFileName),
                syvoVelConfig.UploadOption == CollectorRunOutputOptions.UploadNow,
                syvoVelConfig.ProjectName);
            // The start-up results set the live-upload error flag before any polling happens.
            var operationListResults = await _performanceReportController.StartReportCreation(performanceReportContext, cancellationToken);
            SetLiveUploadConnectionInError(operationListResults);
            // Most recent frame per server, shared by all poll tasks; it is the baseline for that
            // server's next publish.
            var serversLastDataFrame = new ConcurrentDictionary<Server, IPerformanceDataFrame>();
            // Maps each in-flight poll task to its server; timer ticks and the final wait touch it
            // only under a lock on itself.
            var runningTasks = new Dictionary<Task, Server>();
            // Set after the duration elapses; later timer ticks still prune finished tasks but
            // launch no new polls.
            var hasCollectionDurationExpired = false;
            // Due time 0 fires the first tick at once, then one every polling period; disposing
            // the timer at the end of the block stops further ticks.
            using (new Timer(
                _ => {
                    lock (runningTasks) {
                    // Finished tasks are pruned first so a server whose last poll ended can be
                    // polled again on this tick; faulted and cancelled tasks count as completed.
                    var tasksToRemove = new List<Task>();
                    foreach (var runningTask in runningTasks.Keys) {
                        if (runningTask.IsCompleted || runningTask.IsFaulted) {
                            tasksToRemove.Add(runningTask);
                        }
                    }

                    foreach (var taskToRemove in tasksToRemove) {
                        runningTasks.Remove(taskToRemove);
                    }

                    if (hasCollectionDurationExpired) {
                        return;
                    }

                    foreach (var (target, updateErrorState) in collectionTargets) {
                        if (runningTasks.ContainsValue(target)) {
                            // There is already a request to get a frame for this target running
                            continue;
                        }

                        var pollTimestamp = DateTime.Now;
                        var asyncTask = Task.Run(async () => {
                            // Each poll gets its own timeout; if it elapses during the delay
                            // below, the task ends cancelled without publishing.
                            using var taskCancellationTokenSource = new CancellationTokenSource(pollingTimeout);
                            var taskCancellationToken = taskCancellationTokenSource.Token;
                            var serverNewFrame = await PollTarget(target, pollTimestamp, updateErrorState, taskCancellationToken);

                            // Null means the poll failed or timed out; nothing is published and
                            // the stored baseline frame is kept.
                            if (serverNewFrame == null) {
                                return;
                            }

                            // GetOrAdd hands back the new frame itself when none was stored, so
                            // reference equality marks a first poll. Server A: F1 is stored and
                            // returned, the task waits 1 s, polls F2 and publishes (F1, F2); on
                            // the next tick GetOrAdd returns F2 and a new F3 gives (F2, F3).
                            var serverPreviousFrame = serversLastDataFrame.GetOrAdd(target, serverNewFrame);
                            if (serverPreviousFrame == serverNewFrame) {
                                // This is the first iteration, we need to request a second data frame
                                await Task.Delay(FirstDataFrameTimeInterval, taskCancellationToken);
                                serverNewFrame = await PollTarget(target, pollTimestamp, updateErrorState, taskCancellationToken);

                                if (serverNewFrame == null) {
                                    return;
                                }
                            }

                            // The newest frame replaces the baseline whether or not an earlier one
                            // was stored.
                            serversLastDataFrame.AddOrUpdate(target, serverNewFrame, (server, frame) => serverNewFrame);
                            // Publishing uses the run's token, not the per-poll timeout token, so
                            // a slow publish is not cut off by the poll timeout.
                            var result = await _performanceReportController.PublishPerformanceMetrics(
                                performanceReportContext,
                                target,
                                serverPreviousFrame,
                                serverNewFrame,
                                cancellationToken);
                            lock (Locker)
                            {
                                operationListResults = result;
                                SetLiveUploadConnectionInError(operationListResults);
                            }
                        }, cancellationToken);
                        // Registered while the lock is held, so later ticks skip this server until
                        // the task completes.
                        runningTasks.Add(asyncTask, target);
                    }
                    }
                },
                null,
                0,
                (long)pollingPeriod.TotalMilliseconds))
            {
                // If the run is cancelled here, the exception leaves the block, the timer is
                // disposed and in-flight polls are not awaited.
                await Task.Delay(collectionDuration + LastDataFrameSlackTimeInterval, cancellationToken);
                hasCollectionDurationExpired = true;
                // Waits for every poll still in flight, so no publish runs after the method
                // returns and the report is not finalized while frames are being published. The
                // timer callback takes no new tasks once the expired flag is set. A poll that
                // faulted or timed out ends the wait like a finished one and does not fail the run.
                await Task.Run(() => {
                    Task[] pendingTasks;
                    lock (runningTasks) {
                        pendingTasks = runningTasks.Keys.ToArray();
                    }
                    Task.WaitAll(pendingTasks.Select(pendingTask => pendingTask.ContinueWith(_ => { }, TaskContinuationOptions.ExecuteSynchronously)).ToArray(), cancellationToken);
                }, cancellationToken);
            }

            // The caller hands this context to EndCollectionRun to finish the report.
            return performanceReportContext;
        }

        /// <summary>
        /// The end time and the error flag are both set on one configuration object, which is
        /// written back once at the end.
        /// </summary>
        public async Task EndCollectionRun(IPerformanceReportContext performanceReportContext, DateTime endTime, bool userClosed)
        {
            var configurationValue = _syvoVelConfigModel.Configuration.Value;
            configurationValue.EndTime = endTime;
            var operationResults = await _performanceReportController.EndReportCreation(performanceReportContext, endTime, userClosed);
            SetLiveUploadConnectionInError(operationResults, configurationValue);
            _syvoVelConfigModel.Configuration.Value = configurationValue;
        }

        /// <summary>
        /// Acts only when the results contain a PublishPerformanceReport entry; the flag becomes
        /// true exactly when that entry is Fail. Without a passed configuration it reads the
        /// current one and writes it back only on a change; with one, it just mutates that object
        /// and the caller writes it.
        /// </summary>
        private void SetLiveUploadConnectionInError(IDictionary<Operation, OperationResult> operationListResults, SyvoVelConfig configurationValue = null)
        {
            if (operationListResults.ContainsKey(Operation.PublishPerformanceReport)) {
                var isLiveUploadConnectionInError = operationListResults[Operation.PublishPerformanceReport] == ServiceResult.Fail;
                var configuration = configurationValue ?? _syvoVelConfigModel.Configuration.Value;
                if (configuration.LiveUploadConnectionInError != isLiveUploadConnectionInError) {
                    configuration.LiveUploadConnectionInError = isLiveUploadConnectionInError;
                    if (configurationValue == null) {
                        _syvoVelConfigModel.Configuration.Value = configuration;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the fetched frame, or null on any failure. Success clears the target's error
        /// state, and any exception other than TaskCanceledException sets it. A
        /// TaskCanceledException, from a timeout or from run cancellation, leaves the error state
        /// untouched.
        /// </summary>
        private async Task<IPerformanceDataFrame> PollTarget(
            Server target,
            DateTime pollTimestamp,
            Action<bool> updateErrorStateAction,
            CancellationToken cancellationTokenSource)
        {
            try {
                var result = await _performanceDataFrameController.Get(target, pollTimestamp, cancellationTokenSource);
                Dispatcher.CurrentDispatcher.Invoke(() => updateErrorStateAction.Invoke(false));
                return result;
            } catch (TaskCanceledException)
            {
                // nothing to do
            } catch (Exception)
            {
                Dispatcher.CurrentDispatcher.Invoke(() => updateErrorStateAction.Invoke(true));
            }

            return null;
        }
    }
}
