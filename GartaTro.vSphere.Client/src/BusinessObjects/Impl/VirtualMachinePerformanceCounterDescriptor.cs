/*
 * Lists counters gathered for virtual machines: CPU and memory averages and virtual-disk read and
 * write rates. It also includes disk.maxTotalLatency, which takes the latest rollup rather than
 * the average used by the others.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class VirtualMachinePerformanceCounterDescriptor : IPerformanceCounterDescriptor
    {
        public string[] Counters => new[]
        {
            "cpu.usage.average",
            "cpu.usagemhz.average",
            "mem.active.average",
            "mem.consumed.average",
            "mem.overhead.average",
            "virtualDisk.read.average",
            "virtualDisk.write.average",
            "disk.maxTotalLatency.latest",
        };
    }
}
