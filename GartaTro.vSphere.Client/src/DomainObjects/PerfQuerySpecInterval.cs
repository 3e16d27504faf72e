/*
 * Sampling interval lengths in seconds; for example, TwoHours is 7200, which is 2 × 3600.
 */
namespace GartaTro.vSphere.Client.DomainObjects
{
    public enum PerfQuerySpecInterval
    {
        Realtime = 20,
        FiveMinutes = 300,
        ThirtyMinutes = 1800,
        TwoHours = 7200,
        OneDay = 86400,
    }
}
