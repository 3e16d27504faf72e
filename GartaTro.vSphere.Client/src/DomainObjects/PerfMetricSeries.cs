/*
 * Holds the values of one counter for one instance as strings, tagged with a value type.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class PerfMetricSeries
{
    public int CounterId
    {
        get;
        set;
    }

    public string? Instance
    {
        get;
        set;
    }

    public string[]? Value
    {
        get;
        set;
    }

    public PerfMetricSeriesValueType ValueType
    {
        get;
        set;
    }
}
