/*
 * Lists the performance counter names gathered for hosts, each written as group.name.rollup, such
 * as cpu.usage.average. They cover CPU usage, demand and overhead, and memory consumption,
 * activity and swap-out rate.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class HostSystemPerformanceCounterDescriptor : IPerformanceCounterDescriptor
    {
        public string[] Counters => new[]
        {
            "cpu.usage.average",
            "cpu.usagemhz.average",
            "cpu.consumed.average",
            "cpu.overhead.average",
            "cpu.active.average",
            "mem.consumed.average",
            "mem.swapoutRate.average",
            "mem.active.average",
        };
    }
}
