/*
 * Lists the vSAN metric labels collected: outstanding I/O, read and write IOPS, throughput, and
 * average latency. Unlike the other counter lists, these labels have no group or rollup parts.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class VsanPerformanceCounterDescriptor : IPerformanceCounterDescriptor
    {
        public string[] Counters => new[]
        {
            "oio",
            "iopsRead",
            "throughputRead",
            "iopsWrite",
            "throughputWrite",
            "latencyAvgRead",
            "latencyAvgWrite",
        };
    }
}
