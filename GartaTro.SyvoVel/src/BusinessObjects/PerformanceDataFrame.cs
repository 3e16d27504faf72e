/*
 * Groups the measurements taken from one target at one moment: free memory, memory, processor,
 * network interface, and raw and formatted disk samples.
 */
using GartaTro.SyvoVel.DomainObjects;
using System;
using System.Collections.Generic;

namespace GartaTro.SyvoVel.BusinessObjects
{
  public class PerformanceDataFrame : IPerformanceDataFrame
  {
    /// <summary>
    /// The type is written as DomainObjects.Server because, inside this namespace, a bare Server
    /// resolves to BusinessObjects.Server. Only the Ticks of the DateTime are kept, so its Kind is
    /// lost.
    /// </summary>
    public PerformanceDataFrame(DomainObjects.Server target, DateTime timestamp)
    {
      Target = target;
      TimestampTicks = timestamp.Ticks;
    }

    public DomainObjects.Server Target { get; }
    public long TimestampTicks { get; }
    public long FreePhysicalMemoryKb { get; set; }
    public MemoryPerformance MemoryMeasurements { get; set; } 
    /// <summary>
    /// The lists are not created here and stay null until assigned.
    /// </summary>
    public List<ProcessorPerformance> CpuCoreListMeasurements { get; set; }

    public List<NetworkInterfacePerformance> NetworkInterfacesMeasurements { get; set; }

    public List<DiskPerformance> RawDiskListMeasurements { get; set; }

		public List<DiskPerformance> FormattedDiskListMeasurements { get; set; }
	}
}
