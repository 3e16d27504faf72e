/*
 * Supplies the counter names, or the vSAN labels, to collect for one kind of object.
 */
namespace GartaTro.vSphere.Client.BusinessObjects
{
    public interface IPerformanceCounterDescriptor
    {
        string[] Counters { get; }
    }
}
