/*
 * Holds a performance duration in seconds and a SQL Server performance counter category name.
 */
namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    public class WorkloadsSqlServerGatherConfig
    {
        public int PerformanceDurationInSeconds { get; set; }
        public string SqlServerPerfCounterCategory { get; set; }
    }
}
