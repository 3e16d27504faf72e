/*
 * Defines the shape of the asset's JSON configuration, deserialized in
 * WorkloadsSqlServerAsset.Make, holding the SQL Server and WMI connection settings side by side.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    public class WorkloadsSqlConnectionOptions
    {
        public SqlServerConnectionOptions SqlServerConnectionOptions { get; set; }
        public WmiConnectionOptions WmiConnectionOptions { get; set; }
    }
}
