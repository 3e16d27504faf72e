/*
 * Sampling settings kept as strings: 300-second intervals, 7200 for volume groups, averaged
 * values.
 */
namespace GartaTro.Collector.Nutanix.Constants
{
    public static class PerformanceConstantsV4
    {
        public const string StatsSamplingIntervalSeconds = "300";
        public const string VolumeGroupsStatsSamplingIntervalSeconds = "7200";
        public const string StatsTypeAvg = "AVG";
    }
}
