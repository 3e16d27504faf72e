/*
 * Holds the shared state of one performance collection run. This covers the inventory, the pending
 * and re-queued entry queues, the publish and start times, the run identity and planned duration,
 * the session checkpoint, the report path and the per-target guest VM frames.
 */
using GartaTro.SyvoVel.DataContracts.Siokit;
using GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses;
using GartaTro.SyvoVel.DomainObjects;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GartaTro.SyvoVel.BusinessObjects
{
  public class PerformanceReportContext : IPerformanceReportContext
  {
    public PLog Inventory { get; set; }
    /// <summary>
    /// ConcurrentQueue lets several threads enqueue and dequeue entries without extra locking. No
    /// property is initialized here, so each queue and the dictionary stay null until assigned.
    /// </summary>
    public ConcurrentQueue<BaseEntry> PerformanceEntriesQueue { get; set; }
    public ConcurrentQueue<BaseEntry> ReQueuedPerformanceEntries { get; set; }

    public DateTime LastPublishTimeStamp { get; set; }

    public DateTime StartTime { get; set; }

    public string ProjectName { get; set; }

    public string CollectorRunName { get; set; }

    public TimeSpan CollectorRunPlannedDuration { get; set; }

    public string CollectorRunSessionId { get; set; }

    public uint NextCollectorRunSessionCheckpoint { get; set; }

		public string ReportFilePath { get; set; }

    /// <summary>
    /// The latest guest VM frame of each vCenter target, written by concurrent poll tasks.
    /// </summary>
    public IDictionary<DomainObjects.Server, IPerformanceDataFrame> GuestVmAccumulatedFrames { get; set; }
	}
}
