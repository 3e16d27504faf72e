/*
 * Holds SQL Server batch requests and SQL compilations per second, each a nullable unsigned 64-bit
 * value bound by NameProperty.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models.Performance
{
    public class SqlStatistics : WMIInstance
    {
        [NameProperty("BatchRequestsPersec")]
        public ulong? BatchRequestsPersec { get; set; }
        [NameProperty("SQLCompilationsPersec")]
        public ulong? SQLCompilationsPersec { get; set; }
    }
}
