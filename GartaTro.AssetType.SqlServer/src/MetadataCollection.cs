/*
 * Builds the metadata record for a gather run from its options. The record is marked as belonging
 * to a parent collection whenever a server UUID was supplied.
 */
using GartaTro.AssetType.SqlServer.Interfaces;
using GartaTro.AssetType.SqlServer.Models;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Common.Helper;
using System;

namespace GartaTro.AssetType.SqlServer
{
    public class MetadataCollection : IMetadataCollection
    {
        public MetadataModel GetJsonMetadata(SqlSyvoVelGatherOptions options)
        {
            Enforce.NotNull(options, nameof(options));

            MetadataModel metadata = new MetadataModel();

            // A ServerUuid equal to Guid.Empty gives false; any other value gives true.
            metadata.HasParentCollection = !options.ServerUuid.Equals(Guid.Empty);
            metadata.ServerUuid = options.ServerUuid;

            return metadata;
        }

    }
}
