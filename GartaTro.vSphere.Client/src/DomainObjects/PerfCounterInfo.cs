/*
 * Describes one performance counter by name, group, rollup type, statistics type and numeric
 * counter id.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class PerfCounterInfo
{
    public string? Name
    {
        get;
        set;
    }

    public string? Group
    {
        get;
        set;
    }

    public string? RollupType
    {
        get;
        set;
    }

    public PerfStatisticsType StatisticsType
    {
        get;
        set;
    }

    public int CounterId
    {
        get;
        set;
    }

    /// <summary>
    /// Joins the parts as group.name.rollup; for example cpu, usage and average give
    /// cpu.usage.average. A null part becomes empty text.
    /// </summary>
    public override string ToString()
    {
        return Group + "." + Name + "." + RollupType;
    }
}
