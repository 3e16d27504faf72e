/*
 * Maps gather options to a metadata model holding a parent-collection flag and a server Guid.
 */
using GartaTro.AssetType.SqlServer.Models;
using GartaTro.AssetType.SqlServer.Performance;

namespace GartaTro.AssetType.SqlServer.Interfaces
{
    public interface IMetadataCollection
    {
        MetadataModel GetJsonMetadata(SqlSyvoVelGatherOptions options);
    }
}
