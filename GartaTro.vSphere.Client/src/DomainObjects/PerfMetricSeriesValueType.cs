/*
 * Tells whether a metric series holds integer values or comma-separated text.
 */
namespace GartaTro.vSphere.Client.DomainObjects
{
    public enum PerfMetricSeriesValueType
    {
        Int = 0,
        Csv = 1,
    }
}
