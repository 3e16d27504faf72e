/*
 * Holds one set of disk counters, all typed long, with a name and the frequency and timestamp
 * values stored beside them. PerformanceDataFrame uses this single type for both its raw and its
 * formatted disk lists.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
  public class DiskPerformance
  {
    public long AverageDiskSecondsPerRead { get; set; }
    public long AverageDiskSecondsPerWrite { get; set; }
    public long AverageDiskQueueLength { get; set; }
    public long DiskReadBytesPerSecond { get; set; }
    public long DiskReadsPerSecond { get; set; }
    public long DiskWriteBytesPerSecond { get; set; }
    public long DiskWritesPerSecond { get; set; }
    public string Name { get; set; }  
    public long FrequencyPerformanceTime { get; set; }
    public long TimestampPerformanceTime { get; set; }

	}
}
