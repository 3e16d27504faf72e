/*
 * Runs one performance report. StartReportCreation gathers inventory from stored server data,
 * saves it, and may start a remote collector session. PublishPerformanceMetrics turns each pair of
 * consecutive frames into entries on a shared queue and tries to publish them. EndReportCreation
 * drains the queue, builds the final report file and clears stored data. Entries go out in batches
 * of up to 1024, first to persistence and then, while a session id exists, to the collector API;
 * failed uploads are parked in a requeue queue.
 */
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DataContracts.Siokit;
using GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses;
using GartaTro.SyvoVel.DomainObjects;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Operation = GartaTro.SyvoVel.DomainObjects.Operation;
using OperationResult = GartaTro.SyvoVel.DomainObjects.OperationResult;
using Server = GartaTro.SyvoVel.DomainObjects.Server;

namespace GartaTro.SyvoVel.Models.Impl {
    public class PerformanceReportModel : IPerformanceReportModel {
        /// <summary>
        /// Sets the largest number of entries taken per publication and the queue length that
        /// triggers an early one. Nine times this value (9216) caps the requeue backlog kept after
        /// failed uploads.
        /// </summary>
        private const int ENTRIES_BUFFERING_SIZE = 1024;

        private readonly IPersistenceModel _persistenceModel;
        private readonly ISiokitModel _siokitModel;
        private readonly ISiokitFileModel _siokitFileModel;
        private readonly ICollectorApiModel _collectorApiModel;
        private readonly IServerModel _serverModel;

        /// <summary>
        /// Because these are static, the lock, the _publishing flag and the checkpoint updates are
        /// shared by every instance and every context in the process, not held per report.
        /// </summary>
        private static readonly object Locker = new object();
        private static bool _publishing = false;


        public PerformanceReportModel(IPersistenceModel persistenceModel, ISiokitModel siokitModel, ISiokitFileModel siokitFileModel, ICollectorApiModel collectorApiModel, IServerModel serverModel) {
            _persistenceModel = persistenceModel;
            _siokitModel = siokitModel;
            _collectorApiModel = collectorApiModel;
            _siokitFileModel = siokitFileModel;
            _serverModel = serverModel;
        }

        /// <summary>
        /// Live upload is switched on only by setting CollectorRunName, since StartReportCreation
        /// starts a session only when that name is non-null. LastPublishTimeStamp starts at
        /// startTime, so the first time-based publication comes more than two minutes after it.
        /// </summary>
        public PerformanceReportContext GetPerformanceReportContext(DateTime startTime, TimeSpan collectorRunPlannedDuration, string reportFilePath, bool doLiveUpload, string collectorRunName, string projectName) {
            var performanceReportContext = new PerformanceReportContext {
                StartTime = startTime,
                PerformanceEntriesQueue = new ConcurrentQueue<BaseEntry>(),
                ReQueuedPerformanceEntries = new ConcurrentQueue<BaseEntry>(),
                CollectorRunPlannedDuration = collectorRunPlannedDuration,
                LastPublishTimeStamp = startTime,
                ReportFilePath = reportFilePath,
                GuestVmAccumulatedFrames = new ConcurrentDictionary<Server, IPerformanceDataFrame>()
            };
            if (doLiveUpload) {
                performanceReportContext.CollectorRunName = collectorRunName;
                performanceReportContext.ProjectName = projectName;
            }

            return performanceReportContext;
        }

        public async Task<IDictionary<Operation, OperationResult>> StartReportCreation(PerformanceReportContext performanceReportContext, List<Server> servers, CancellationToken cancellationToken) {
            var results = new Dictionary<Operation, OperationResult>();

            //first save the device data into the file, and send it off if needed
            var inventoryData = new PLog {
                Machines = new Machines(),
                Devices = new Devices(),
                NetworkInterfaces = new NetworkInterfaces(),
            };

            var serversDataList = await _persistenceModel.GetAllServersData(cancellationToken);
            foreach (var serverData in serversDataList) {
                // Matches stored data to a server by id, ignoring case. When no entry in servers
                // matches, server is null and that null is passed on to GetTargetInventoryData.
                var server = servers.FirstOrDefault(candidate => candidate.Id.Equals(_serverModel.GetServerId(serverData), StringComparison.CurrentCultureIgnoreCase));

                var serverInventoryData = await _siokitModel.GetTargetInventoryData(serverData, server, cancellationToken);
                inventoryData.Machines.MachineList.AddRange(serverInventoryData.Machines.MachineList);
                inventoryData.Devices.DeviceList.AddRange(serverInventoryData.Devices.DeviceList);
                inventoryData.NetworkInterfaces.NetworkInterfaceList.AddRange(serverInventoryData.NetworkInterfaces.NetworkInterfaceList);
            }
            var inventoryDataText = _siokitModel.GetInventoryDataText(inventoryData);
            await _persistenceModel.SaveInventoryData(inventoryDataText, cancellationToken);
            // The file result is recorded as success once SaveInventoryData returns; an exception
            // from it propagates instead.
            results.Add(Operation.PublishDataToFile, OperationResult.Success);

            // PublishPerformanceMetrics reads machine ids, devices and network interfaces from
            // this inventory, so this method must complete before any metrics are published.
            performanceReportContext.Inventory = inventoryData;

            //if there was a need to upload the data, start the collector run
            if (null != performanceReportContext.CollectorRunName) {
                // Cancellation is rethrown. Any other failure records NetworkFailure, clears the
                // session id so later publishes skip the upload, and resets the checkpoint counter
                // to 0.
                try {
                    performanceReportContext.CollectorRunSessionId = await _collectorApiModel.StartCollectionProject(performanceReportContext.StartTime, cancellationToken);
                    // The inventory upload takes the next checkpoint from the context counter,
                    // which is 0 on a fresh context.
                    await _collectorApiModel.PublishInventoryData(inventoryData, GetNextCheckpoint(performanceReportContext), performanceReportContext.CollectorRunSessionId, performanceReportContext.CollectorRunName,
                                                                  performanceReportContext.ProjectName, performanceReportContext.CollectorRunPlannedDuration, cancellationToken);
                    results.Add(Operation.PublishDataToServer, OperationResult.Success);
                } catch (TaskCanceledException) {
                    throw;
                } catch (Exception) {
                    results.Add(Operation.PublishDataToServer, OperationResult.NetworkFailure);
                    performanceReportContext.CollectorRunSessionId = null;
                    performanceReportContext.NextCollectorRunSessionCheckpoint = 0;
                }
            }
            return results;
        }

        public async Task<IDictionary<Operation, OperationResult>> PublishPerformanceMetrics(PerformanceReportContext performanceReportContext, PerformanceDataFrame previousFrame, PerformanceDataFrame newFrame, CancellationToken cancellationToken) {
            var results = new Dictionary<Operation, OperationResult>();
            // Finds the machine whose Name and ServiceTag, joined as name_serviceTag, equal the
            // frame target id, ignoring case. First throws InvalidOperationException if no
            // inventory machine matches.
            var uniqueId = performanceReportContext.Inventory.Machines.MachineList
                .First(machine => {
                    return newFrame.Target.Id.Equals($"{machine.Name}_{machine.ServiceTag}", StringComparison.CurrentCultureIgnoreCase);
                }).Id;

            // The machine, device and network entries are all computed from both previousFrame and
            // newFrame under the same machine id.
            var machineEntry = _siokitModel.CalculateMachineEntry(uniqueId, previousFrame, newFrame);
            performanceReportContext.PerformanceEntriesQueue.Enqueue(machineEntry);

            foreach (var entry in _siokitModel.CalculateEntries(uniqueId, performanceReportContext.Inventory.Devices.DeviceList, previousFrame, newFrame)) {
                performanceReportContext.PerformanceEntriesQueue.Enqueue(entry);
            }

            foreach (var netEntry in _siokitModel.CalculateNetworkAdapterEntries(uniqueId, performanceReportContext.Inventory.NetworkInterfaces.NetworkInterfaceList, previousFrame, newFrame)) {
                performanceReportContext.PerformanceEntriesQueue.Enqueue(netEntry);
            }
            // EnqueueData is reported as success once everything is queued, whether or not the
            // publication below writes anything.
            results.Add(Operation.EnqueueData, OperationResult.Success);

            // TryPublish only adds PublishDataToFile and PublishDataToServer keys, so merging its
            // results never collides with EnqueueData.
            var publishResult = await TryPublish(performanceReportContext, cancellationToken);
            foreach (var result in publishResult) {
                results.Add(result.Key, result.Value);
            }

            return results;
        }

        /// <summary>
        /// Each loop pass replaces results, so they reflect only the last TryPublish call. The
        /// inner steps pass CancellationToken.None so finalisation is not cut short by the caller's
        /// token.
        /// </summary>
        public async Task<IDictionary<Operation, OperationResult>> EndReportCreation(PerformanceReportContext performanceReportContext, DateTime endTime, bool userClosed) {
            IDictionary<Operation, OperationResult> results = null;

            try {
                // forceFlush makes every pass take up to 1024 entries even when no timed or
                // buffer-full publication applies, so each pass shrinks the queue. Requeued
                // entries are added only on a pass where the two-minute interval has also elapsed.
                while (!performanceReportContext.PerformanceEntriesQueue.IsEmpty) {
                    results = await TryPublish(performanceReportContext, CancellationToken.None, true);
                }
            } finally {
                // GetRandomFileName returns a bare name, so the temporary XML path is relative to
                // the current working directory. The inner finally deletes it even if building
                // fails.
                string temporarySiokitXmlFilePath = Path.GetRandomFileName();

                try {
                    await _siokitModel.BuildReport(performanceReportContext.CollectorRunSessionId, temporarySiokitXmlFilePath, performanceReportContext.StartTime, endTime, CancellationToken.None);

                    // Picks a name that does not exist yet. For example, with ReportFilePath "run"
                    // and both run.siokit and run.1.siokit present, the loop tries run.1.siokit,
                    // then run.2.siokit, and uses that.
                    string targetFilePath = performanceReportContext.ReportFilePath + ".siokit";
                    int extraCount = 1;
                    while (File.Exists(targetFilePath)) {
                        targetFilePath = $"{performanceReportContext.ReportFilePath}.{extraCount}.siokit";
                        extraCount++;
                    }
                    await _siokitFileModel.Generate(temporarySiokitXmlFilePath, targetFilePath, CancellationToken.None);

                    // results is still null when the queue was already empty and TryPublish never
                    // ran.
                    if (null == results)
                        results = new Dictionary<Operation, OperationResult>();

                    if (!results.ContainsKey(Operation.PublishDataToFile))
                        results.Add(Operation.PublishDataToFile, OperationResult.Success);

                    // The collector project is ended only if the session survived earlier
                    // failures. A failure here replaces any earlier PublishDataToServer success
                    // with NetworkFailure.
                    if (null != performanceReportContext.CollectorRunSessionId) {
                        try {
                            await _collectorApiModel.EndCollectionProject(performanceReportContext.CollectorRunSessionId, userClosed, CancellationToken.None);
                            if (!results.ContainsKey(Operation.PublishDataToServer))
                                results.Add(Operation.PublishDataToServer, OperationResult.Success);
                        } catch (OperationCanceledException) {
                            throw;
                        } catch (Exception) {
                            if (!results.ContainsKey(Operation.PublishDataToServer))
                                results.Add(Operation.PublishDataToServer, OperationResult.NetworkFailure);
                            else
                                results[Operation.PublishDataToServer] = OperationResult.NetworkFailure;
                        }
                    }
                } finally {
                    // These steps run even when building or generating the report throws, so
                    // stored data is cleared whether or not a report file was produced.
                    File.Delete(temporarySiokitXmlFilePath);
                    await _persistenceModel.ClearAllData(CancellationToken.None);
                }
            }

            return results;
        }

        /// <summary>
        /// Takes at most one fresh batch of up to 1024 entries per call. A batch is taken when more
        /// than two minutes have passed since the last publication, when the queue holds 1024 or
        /// more entries, or on a forced flush. The batch is appended to persistence first. On a
        /// time-based call it is then topped up with requeued entries, and it is uploaded if a
        /// session exists.
        /// </summary>
        private async Task<IDictionary<Operation, OperationResult>> TryPublish(PerformanceReportContext performanceReportContext, CancellationToken cancellationToken, bool forceFlush = false) {
            var timeToPublish = false;
            var bufferFull = false;
            var results = new Dictionary<Operation, OperationResult>();

            try {
                List<BaseEntry> entriesToPublish = null;

                lock (Locker) {
                    var now = DateTime.Now;
                    // Checking and setting _publishing inside the lock stops two concurrent
                    // callers from both claiming the time-based slot. The timestamp advances when
                    // the slot is claimed, not after the publication succeeds.
                    if (!_publishing && (now - performanceReportContext.LastPublishTimeStamp > TimeSpan.FromMinutes(2))) {
                        timeToPublish = true;
                        _publishing = true;
                        performanceReportContext.LastPublishTimeStamp = now;
                    }
                }
                if (timeToPublish)
                    entriesToPublish = TakePerformanceEntries(performanceReportContext.PerformanceEntriesQueue, ENTRIES_BUFFERING_SIZE);

                // Buffer-full path: with, say, 1030 queued entries and the interval not yet
                // elapsed, this claims the flag and takes 1024 entries, leaving 6.
                if (null == entriesToPublish && performanceReportContext.PerformanceEntriesQueue.Count >= ENTRIES_BUFFERING_SIZE) {
                    lock (Locker) {
                        if (!_publishing) {
                            performanceReportContext.LastPublishTimeStamp = DateTime.Now;
                            _publishing = true;
                            bufferFull = true;
                        }
                    }

                    if (bufferFull)
                        entriesToPublish = TakePerformanceEntries(performanceReportContext.PerformanceEntriesQueue, ENTRIES_BUFFERING_SIZE);
                }

                // On a forced flush the entries are taken whether or not this call obtained the
                // flag, and the finally below clears the flag whenever forceFlush is set.
                if (forceFlush && null == entriesToPublish) {
                    lock (Locker) {
                        if (!_publishing) {
                            performanceReportContext.LastPublishTimeStamp = DateTime.Now;
                            _publishing = true;
                        }
                    }

                    entriesToPublish = TakePerformanceEntries(performanceReportContext.PerformanceEntriesQueue, ENTRIES_BUFFERING_SIZE);
                }

                // Requeued entries are merged in only after this write, so they are sent to the
                // collector API again but are not appended to persistence a second time.
                if (null != entriesToPublish && entriesToPublish.Count > 0) {
                    var text = _siokitModel.GetPerformanceDataText(entriesToPublish);
                    await _persistenceModel.AppendPerformanceData(text, cancellationToken);
                    results.Add(Operation.PublishDataToFile, OperationResult.Success);
                }

                if (timeToPublish && performanceReportContext.ReQueuedPerformanceEntries.Count > 0) {
                    // Tops the batch up to 1024 entries. For example, 1000 fresh entries leave
                    // room for 24 requeued ones.
                    var currentCount = entriesToPublish?.Count ?? 0;
                    if (null == entriesToPublish) {
                        entriesToPublish = TakePerformanceEntries(performanceReportContext.ReQueuedPerformanceEntries, ENTRIES_BUFFERING_SIZE - currentCount);
                    } else {
                        entriesToPublish.AddRange(TakePerformanceEntries(performanceReportContext.ReQueuedPerformanceEntries, ENTRIES_BUFFERING_SIZE - currentCount));
                    }
                }

                if (null != entriesToPublish && entriesToPublish.Count > 0 && null != performanceReportContext.CollectorRunSessionId) {
                    try {
                        // Each upload attempt uses up the next checkpoint number.
                        await _collectorApiModel.PublishPerformanceData(entriesToPublish, GetNextCheckpoint(performanceReportContext), performanceReportContext.CollectorRunSessionId, cancellationToken);
                        results.Add(Operation.PublishDataToServer, OperationResult.Success);
                    } catch (TaskCanceledException) {
                        throw;
                    } catch (Exception) {
                        results.Add(Operation.PublishDataToServer, OperationResult.NetworkFailure);

                        // When more than 9216 entries are already requeued, the backlog is
                        // dropped, this batch is not requeued, and the session id is cleared so
                        // later calls stop uploading. Otherwise the batch is requeued and the
                        // checkpoint is decremented, so the number taken for this attempt is
                        // handed out again.
                        if (performanceReportContext.ReQueuedPerformanceEntries.Count > (ENTRIES_BUFFERING_SIZE * 9)) {
                            performanceReportContext.ReQueuedPerformanceEntries = new ConcurrentQueue<BaseEntry>();
                            performanceReportContext.CollectorRunSessionId = null;
                        } else {
                            foreach (var entry in entriesToPublish) {
                                performanceReportContext.ReQueuedPerformanceEntries.Enqueue(entry);
                            }
                            DecrementCheckpoint(performanceReportContext);
                        }
                    }
                }
            } finally {
                // Clears the flag only on paths that may have claimed it, so a call that took
                // nothing does not clear another call's claim.
                if (timeToPublish || bufferFull || forceFlush) {
                    lock (Locker) {
                        _publishing = false;
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Dequeues up to itemCount entries and stops early when the queue runs dry. A count of 0
        /// or less returns an empty list.
        /// </summary>
        private static List<BaseEntry> TakePerformanceEntries(ConcurrentQueue<BaseEntry> performanceEntriesQueue, int itemCount) {
            var performanceEntries = new List<BaseEntry>();
            for (var i = 0; i < itemCount; i++) {
                if (!performanceEntriesQueue.TryDequeue(out var performanceEntry)) {
                    break;
                }
                performanceEntries.Add(performanceEntry);
            }
            return performanceEntries;
        }

        /// <summary>
        /// Post-increment under the shared lock returns the current value and then advances the
        /// counter. For example, the inventory upload gets 0 and the first performance batch gets
        /// 1.
        /// </summary>
        private static uint GetNextCheckpoint(PerformanceReportContext performanceReportContext) {
            uint checkpoint;
            lock (Locker) {
                checkpoint = performanceReportContext.NextCollectorRunSessionCheckpoint++;
            }
            return checkpoint;
        }

        private static void DecrementCheckpoint(PerformanceReportContext performanceReportContext) {
            lock (Locker) {
                performanceReportContext.NextCollectorRunSessionCheckpoint--;
            }
        }
    }
}
