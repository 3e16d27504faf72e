/*
 * Declares one synchronous call that builds a MetadataModel from SqlSyvoVel gather options.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces
{
    public interface IMetadataCollection
    {
        MetadataModel GetJsonMetadata(SqlSyvoVelGatherOptions options);
    }
}
