/*
 * Lists counters gathered per virtual disk: averaged read and write request counts, and total read
 * and write latency, all with the average rollup.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class VirtualDiskPerformanceCounterDescriptor : IPerformanceCounterDescriptor
    {
        public string[] Counters => new[]
        {
            "virtualDisk.numberReadAveraged.average",
            "virtualDisk.numberWriteAveraged.average",
            "virtualDisk.totalReadLatency.average",
            "virtualDisk.totalWriteLatency.average",
        };
    }
}
