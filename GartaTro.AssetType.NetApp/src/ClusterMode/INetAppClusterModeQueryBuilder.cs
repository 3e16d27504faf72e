/*
 * Contract for turning NetApp entities into node and volume query objects, returned together as a
 * single tuple.
 */
using System.Collections.Generic;
using GartaTro.AssetType.NetApp.Config;
using GartaTro.AssetType.NetApp.Models;

namespace GartaTro.AssetType.NetApp.ClusterMode
{
    public interface INetAppClusterModeQueryBuilder
    {
        (NodeEntities, VolumeEntities) GetQueries(IEnumerable<NetAppEntity> entities);
    }
}
