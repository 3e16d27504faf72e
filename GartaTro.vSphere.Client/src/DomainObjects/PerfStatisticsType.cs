/*
 * How a counter value is measured: absolute level, change per interval, or rate.
 */
namespace GartaTro.vSphere.Client.DomainObjects
{
    public enum PerfStatisticsType
    {
        Absolute = 0,
        Delta = 1,
        Rate = 2,
    }
}
