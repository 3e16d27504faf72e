/*
 * Holds the SQL Server user connection count, bound to UserConnections, as a nullable unsigned
 * number.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models.Performance
{
    public class GeneralStatistics : WMIInstance
    {
        [NameProperty("UserConnections")]
        public ulong? UserConnections { get; set; }
    }
}
