/*
 * Pairs the timestamps and intervals of a query's samples with the value series, one per counter.
 */
namespace GartaTro.vSphere.Client.DomainObjects;
 
public class PerfEntityMetric
{
    public PerfSampleInfo[] SampleInfo
    {
        get;
        set;
    }

    public PerfMetricSeries[] Values
    {
        get;
        set;
    }
}
