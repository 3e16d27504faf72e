/*
 * Plain settings holder pairing a duration in seconds with a performance counter category name.
 */
namespace GartaTro.AssetType.SqlServer
{
    public class WorkloadsSqlServerGatherConfig
    {
        public int PerformanceDurationInSeconds { get; set; }

        public string SqlServerPerfCounterCategory { get; set; }
    }
}
