/*
 * Lists disk counters gathered per SCSI LUN: read and write counts summed over each interval,
 * average read and write latency and rates, outstanding I/Os, and peak total latency.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class ScsiLunPerformanceCounterDescriptor : IPerformanceCounterDescriptor
    {
        public string[] Counters => new[]
        {
            "disk.numberRead.summation",
            "disk.numberWrite.summation",
            "disk.totalReadLatency.average",
            "disk.totalWriteLatency.average",
            "disk.read.average",
            "disk.write.average",
            "disk.outstandingIOs.average",
            "disk.maxTotalLatency.latest",
        };
    }
}
