/*
 * Runs a timed performance collection against a set of chosen servers. PrepareCollectionRun builds
 * a report context from the current configuration, StartCollectionRun uses that context, and
 * EndCollectionRun finalizes it. While the run is active, a timer starts at most one poll task per
 * target and publishes each new data frame together with that target's previous frame. Guest VM
 * frames for flagged EvteTo targets are fetched on a separate, slower period that is tracked per
 * server address. Whenever an operation result reports a live upload outcome, that state is copied
 * into the shared configuration.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using SeltaRio.SyvoVel.ServerDiscovery;
using SeltaRio.SyvoVel.Shared;
using GartaTro.SyvoVel;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using Server = GartaTro.SyvoVel.DomainObjects.Server;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.Controllers;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using GartaTro.SyvoVel.Controllers.vCenter;

namespace SeltaRio.SyvoVel.CollectorRun.Impl
{
    public class CollectorRunModel : ICollectorRunModel
    {
        
        private readonly IServerDiscoveryModel _serverDiscoveryModel;

        private readonly IPerformanceReportController _performanceReportController;
        private readonly IPerformanceDataFrameController _performanceDataFrameController;
        private readonly ISyvoVelConfigModel _syvoVelConfigModel;
        private readonly ITrace _trace;
        private readonly IGuestVMPerformanceDataFrameController _guestVmPerformanceDataFrameController;
        /// <summary>
        /// Pause between a target's very first poll and its immediate second poll, so the first
        /// published pair has a baseline frame.
        /// </summary>
        public static readonly TimeSpan FirstDataFrameTimeInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Added to the collection duration before polling stops, so the final tick's polls still
        /// get a chance to start.
        /// </summary>
        public static readonly TimeSpan LastDataFrameSlackTimeInterval = TimeSpan.FromMilliseconds(400);
        /// <summary>
        /// Static, so it serializes live upload state updates across every instance and every poll
        /// task.
        /// </summary>
        private static readonly Object Locker = new object();

        public CollectorRunModel(
            IServerDiscoveryModel serverDiscoveryModel,
            IPerformanceReportController performanceReportController,
            IPerformanceDataFrameController performanceDataFrameController,
            IGuestVMPerformanceDataFrameController guestVMPerformanceDataFrameController,
            ISyvoVelConfigModel syvoVelConfigModel,
            ITrace trace
            )
        {
            _serverDiscoveryModel = serverDiscoveryModel;
            _performanceReportController = performanceReportController;
            _performanceDataFrameController = performanceDataFrameController;
            _guestVmPerformanceDataFrameController = guestVMPerformanceDataFrameController;
            _syvoVelConfigModel = syvoVelConfigModel;
            _trace = trace;
        }
        public ObservableCollection<Server> PhysicalServers => _serverDiscoveryModel.PhysicalServers;
        public ObservableCollection<Server> HyperVs => _serverDiscoveryModel.HyperVs;
        public ObservableCollection<Server> OtherHypervisors => _serverDiscoveryModel.OtherHypervisors;
        public ObservableCollection<Server> TargetedVirtualMachines => _serverDiscoveryModel.TargetedVirtualMachines;
        public ObservableCollection<Server> VCenters => _serverDiscoveryModel.VCenters;

        /// <summary>
        /// Live upload is requested only when UploadOption is UploadNow. The output file path is
        /// built from the configured folder and file name.
        /// </summary>
        public IPerformanceReportContext PrepareCollectionRun()
        {
            SyvoVelConfig opcConfig = _syvoVelConfigModel.Configuration.Value;
            TimeSpan duration = opcConfig.CollectionSelectedDuration;
            return _performanceReportController.GetPerformanceReportContext(
                opcConfig.StartTime,
                duration,
                Path.Combine(opcConfig.SiokitFilePath, opcConfig.SiokitFileName),
                opcConfig.UploadOption == CollectorRunOutputOptions.UploadNow,
                opcConfig.CollectionRunName,
                opcConfig.ProjectName,
                opcConfig.Anonymize
                );
        }

        /// <summary>
        /// Returns after the configured duration plus slack, once all in-flight polls have
        /// finished. If the run token is cancelled, the delay or the wait throws and the method
        /// ends early. Each target's callback receives true after a poll failure and false after a
        /// successful poll.
        /// </summary>
        public async Task StartCollectionRun(IPerformanceReportContext performanceReportContext, List<(Server, Action<bool>)> collectionTargets, CancellationToken cancellationToken, IStepProgressHandler guestVmStepProgressHandler=null)
        {
            SyvoVelConfig opcConfig = _syvoVelConfigModel.Configuration.Value;
            TimeSpan pollingTimeout = opcConfig.CollectionRunPollTimeout;
            TimeSpan pollingPeriod = opcConfig.CollectionRunPollingPeriod;
            TimeSpan collectionDuration = opcConfig.CollectionSelectedDuration;
            _trace.Info($"Collection run configuration: UploadOption={opcConfig.UploadOption}, " +
                $"Duration={opcConfig.CollectionSelectedDuration}, " +
                $"PollingPeriod={opcConfig.CollectionRunPollingPeriod}, " +
                $"PollTimeout={opcConfig.CollectionRunPollTimeout}, " +
                $"Anonymize={opcConfig.Anonymize}, " +
                $"GuestVmPollingPeriod={opcConfig.GuestVmCollectionPollingPeriod}");
            // Report creation receives only the servers, in the same order as the targets.
            List<Server> serversList = collectionTargets.Select(collectionTarget => collectionTarget.Item1).ToList();

            IDictionary<Operation, OperationResult> operationListResults = await _performanceReportController.StartReportCreation(performanceReportContext, serversList, cancellationToken);
            // The start-up results alone can already mark live upload as failed.
            SetLiveUploadConnectionInError(operationListResults);

            // Holds the latest frame per target. Each publish pairs the stored frame with the new
            // one.
            ConcurrentDictionary <Server, IPerformanceDataFrame> serversLastDataFrame = new();
            // Maps each in-flight poll task to its target. This keeps a slow target from being
            // polled twice at the same time.
            Dictionary<Task, Server> runningTasks = new();
            // Set once, after the duration elapses. After that, timer ticks only prune finished
            // tasks.
            bool hasCollectionDurationExpired = false;

            // Keeps the time of the last published guest VM performance data frame per server address.
            ConcurrentDictionary<string, DateTime> lastGuestVmPublishDateTime = new();

            // A due time of 0 fires the first tick immediately, then every pollingPeriod. For
            // example, a 10 s period gives a value of 10000 ms.
            using (Timer pollingTimer = new(
                    (state) =>
                    {
                        lock (runningTasks)
                        {
                        List<Task> finishedTasks = new();
                        foreach (Task runningTask in runningTasks.Keys)
                        {
                            // A faulted or cancelled task also reports IsCompleted, so any ended
                            // poll frees its target for the next tick.
                            if (runningTask.IsCompleted || runningTask.IsFaulted)
                            {
                                finishedTasks.Add(runningTask);
                            }
                        }

                        foreach (Task finishedTask in finishedTasks)
                        {
                            runningTasks.Remove(finishedTask);
                        }
                        if (hasCollectionDurationExpired)
                        {
                            return;
                        }
                        foreach ((Server target, Action<bool> updateErrorState) in collectionTargets)
                        {
                            // A target whose previous poll is still running is skipped for this
                            // tick.
                            if (runningTasks.ContainsValue(target))
                            {
                                continue;
                            }
                            // Taken once per launch and reused for the retry poll and the guest VM
                            // fetch, so every frame from this tick shares one timestamp.
                            DateTime pollTimestamp = DateTime.Now;
                            Task task = Task.Run(async () =>
                            {
                                using CancellationTokenSource taskCancellationTokenSource = new CancellationTokenSource(pollingTimeout);
                                // This token bounds each poll by pollingTimeout, separately from
                                // the run token. If the timeout fires during the first-frame
                                // delay, Task.Delay throws and the task ends faulted.
                                var taskCancellationToken = taskCancellationTokenSource.Token;
                                // Poll the target and retrieve the current frame
                                IPerformanceDataFrame newFrame = await PollTarget(performanceReportContext, target, pollTimestamp, updateErrorState, taskCancellationToken);
                                // A null frame means a timeout or a failure. Nothing is published,
                                // and the stored frame stays as it was.
                                if (newFrame == null)
                                {
                                    return;
                                }
                                // Retrieve the previous frame. If it is the new frame itself, this is the first one for the target, so wait briefly and poll again
                                IPerformanceDataFrame previousFrame = serversLastDataFrame.GetOrAdd(target, newFrame);
                                // GetOrAdd returns the new frame only when nothing was stored yet.
                                // For example: tick 1 stores A, waits 1 s, polls B and publishes
                                // (A,B); tick 2 polls C and publishes (B,C).
                                if (ReferenceEquals(previousFrame, newFrame))
                                {
                                    // We are collecting the first ever data frame for this target, so it could take more than 1 second.
                                    await Task.Delay(FirstDataFrameTimeInterval, taskCancellationToken);
                                    newFrame = await PollTarget(performanceReportContext, target, pollTimestamp, updateErrorState, taskCancellationToken);
                                    if (newFrame == null)
                                    {
                                        return;
                                    }
                                }
                                // The newest frame becomes the baseline for this target's next
                                // publish.
                                serversLastDataFrame.AddOrUpdate(target, newFrame, (server, frame) => newFrame);
                                // operationListResults is one captured variable shared by all poll
                                // tasks. Each publish's result is stored into it and applied under
                                // the lock below.
                                var result = await _performanceReportController.PublishPerformanceMetrics(performanceReportContext, target, previousFrame, newFrame, cancellationToken);
                                // Dispatch a guest VM performance data frame publishing if the below conditions are fulfilled
                                // 1. Server target must be an ESXi and
                                // 2. Ensure that capture guest VM performance setting flag is set to true and
                                // 3. [No Last Guest VM publishing] or
                                // 4. [current time is greater than or equal to the sum of last performance frame publish time + guest vm polling frequency]
                                if ((target.RemoteCredential.CommunicationProtocol == CommunicationProtocol.EvteToWebServices && target.ServerAttributes.TryGetValue("CaptureGuestVmPerformance", out var captureGuestVmPerformanceString) && bool.TryParse(captureGuestVmPerformanceString, out var captureGuestVmPerformance) && captureGuestVmPerformance) &&
                                    (!lastGuestVmPublishDateTime.TryGetValue(target.ServerAddress, out DateTime lastGuestVmPublishTime) || DateTime.UtcNow>=lastGuestVmPublishTime.Add(opcConfig.GuestVmCollectionPollingPeriod))) //guest vm is enabled, and has not been published yet or is due for update, as determined by the polling frequency for guest vms
                                {
                                    // The cast requires the concrete PerformanceReportContext
                                    // type; any other implementation throws InvalidCastException
                                    // here.
                                    PerformanceReportContext reportContext = (PerformanceReportContext)performanceReportContext;
                                    // accumulatedGuestFrame stays null until a guest frame has
                                    // been stored for this target.
                                    reportContext.GuestVmAccumulatedFrames.TryGetValue(target, out IPerformanceDataFrame accumulatedGuestFrame);
                                    // This fetch uses the run token rather than the per-poll
                                    // timeout token, so pollingTimeout does not bound it.
                                    IPerformanceDataFrame guestVmPerformanceFrame = await _guestVmPerformanceDataFrameController.Get(performanceReportContext, target, pollTimestamp ,cancellationToken,guestVmStepProgressHandler, accumulatedGuestFrame);
                                    // Only frames with a Target are stored and published.
                                    // Otherwise the last publish time stays unchanged, and the
                                    // target is tried again on a later tick.
                                    if (guestVmPerformanceFrame !=null && guestVmPerformanceFrame.Target != null )
                                    {
                                        reportContext.GuestVmAccumulatedFrames[target] = guestVmPerformanceFrame;
                                         // A guest VM frame is published with no previous frame.
                                         await _performanceReportController.PublishPerformanceMetrics(performanceReportContext, target, null, guestVmPerformanceFrame, cancellationToken);
                                        // Stored in UTC to match the DateTime.UtcNow check above.
                                        // For example, with a 30 min period and a last publish at
                                        // 10:00 UTC, the next fetch happens on the first tick at
                                        // or after 10:30.
                                        if (lastGuestVmPublishDateTime.ContainsKey(target.ServerAddress))
                                        {
                                            lastGuestVmPublishDateTime[target.ServerAddress] =
                                                DateTime.UtcNow;
                                        }
                                        else
                                        {
                                            lastGuestVmPublishDateTime.TryAdd(target.ServerAddress,
                                                DateTime.UtcNow);
                                        }
                                    }
                                }

                                // Serializes concurrent writes to the configuration's live upload
                                // state.
                                lock (Locker)
                                {
                                    operationListResults = result;
                                    SetLiveUploadConnectionInError(operationListResults);
                                }
                            }, cancellationToken);
                            runningTasks.Add(task, target);
                        }
                        }
                    }, 
                    null, 
                    0, 
                    (long)pollingPeriod.TotalMilliseconds))
            {
                // Wait for the collection duration plus some fraction of time to ensure that we will have time to capture the last data frame for all targets
                await Task.Delay(collectionDuration + LastDataFrameSlackTimeInterval, cancellationToken);
                hasCollectionDurationExpired = true;
                // Allocate a task to the timer thread to prevent us to just sit there waiting for the remaining tasks
                await Task.Run(() =>
                {
                    // Wait for the remaining running to finish; a poll that faulted or timed out
                    // ends like a finished one and does not fail the run
                    Task[] pendingTasks;
                    lock (runningTasks)
                    {
                        pendingTasks = runningTasks.Keys.ToArray();
                    }
                    Task.WaitAll(pendingTasks.Select(pendingTask => pendingTask.ContinueWith(_ => { }, TaskContinuationOptions.ExecuteSynchronously)).ToArray(), cancellationToken);
                }, cancellationToken);
            }
        }

        /// <summary>
        /// EndTime is written onto the configuration value first. The live upload state is then set
        /// on that same object, and both are stored in a single assignment.
        /// </summary>
        public async Task EndCollectionRun(IPerformanceReportContext performanceReportContext, DateTime endTime, bool userClosed)
        {
            _trace.Info($"Ending collection run, UserClosed={userClosed}, EndTime: {endTime}.");
            SyvoVelConfig opcConfigurationValue = _syvoVelConfigModel.Configuration.Value;
            opcConfigurationValue.EndTime = endTime;
            SetLiveUploadConnectionInError(await _performanceReportController.EndReportCreation(performanceReportContext, endTime, userClosed), opcConfigurationValue);
            _syvoVelConfigModel.Configuration.Value = opcConfigurationValue;
        }

        /// <summary>
        /// Returns a frame, or null on failure. A cancellation (for example the per-poll timeout)
        /// returns null without calling the error callback. Any other exception is logged and
        /// reports true to the callback.
        /// </summary>
        private async Task<IPerformanceDataFrame> PollTarget(IPerformanceReportContext performanceReportContext, Server target, DateTime pollTimestamp, Action<bool> updateErrorStateAction, CancellationToken cancellationTokenSource)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            _trace.Debug($"Polling target {target.ServerAddress} at {pollTimestamp}");

            try
            {
                IPerformanceDataFrame newFrame = await _performanceDataFrameController.Get(performanceReportContext, target, pollTimestamp, cancellationTokenSource);

                stopwatch.Stop();
                _trace.Debug($"Poll successful for {target.ServerAddress}, frame received in {stopwatch.ElapsedMilliseconds}ms");

                Dispatcher.CurrentDispatcher.Invoke(() => updateErrorStateAction(false));
                return newFrame;
            }
            catch (TaskCanceledException)
            {
                stopwatch.Stop();
                _trace.Debug($"Poll timeout for {target.ServerAddress} after {stopwatch.ElapsedMilliseconds}ms");
                return null;
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                _trace.Error("Connection failure occurred for target " + target.ServerAddress + ": " + ex.Message);

                Dispatcher.CurrentDispatcher.Invoke(() => updateErrorStateAction(true));
                return null;
            }
        }

        /// <summary>
        /// Does nothing when the results have no LiveUpload entry. The configuration is written
        /// back only when the state actually changes and no configuration was passed in. When a
        /// caller supplies its own configuration, that caller is responsible for storing it.
        /// </summary>
        private void SetLiveUploadConnectionInError(IDictionary<Operation, OperationResult> operationListResults, SyvoVelConfig opcConfigurationValue = null)
        {
            if (operationListResults.ContainsKey(Operation.LiveUpload))
            {
                bool liveUploadErrorState = operationListResults[Operation.LiveUpload] == OperationResult.Failure;
                SyvoVelConfig configurationValue = opcConfigurationValue ?? _syvoVelConfigModel.Configuration.Value;
                if (configurationValue.LiveUploadConnectionInError != liveUploadErrorState)
                {
                    configurationValue.LiveUploadConnectionInError = liveUploadErrorState;
                    if (opcConfigurationValue == null)
                    {
                        _syvoVelConfigModel.Configuration.Value = configurationValue;
                    }
                }
            }
        }
    }
}
