/*
 * Binds a counter to an instance name. The counter id is copied once at construction, so later
 * changes to the counter do not alter it.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class PerfMetricId(PerfCounterInfo perfCounterInfo, string instance)
{
    public PerfCounterInfo PerfCounterInfo { get; } = perfCounterInfo;

    public int CounterId { get; } = perfCounterInfo.CounterId;

    public string? Instance { get; } = instance;
}
