/*
 * Builds the metadata model for a gather from its options, copying the server UUID and marking the
 * collection as having a parent only when that UUID is set.
 */
using System;
using Collector.Next;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    public class MetadataCollection : IMetadataCollection
    {
        public MetadataModel GetJsonMetadata(SqlSyvoVelGatherOptions options)
        {
            options.NotNull(nameof(options));

            // Guid.Empty counts as no parent, so HasParentCollection is false for it.
            var metadata = new MetadataModel()
            {
                HasParentCollection = !options.ServerUuid.Equals(Guid.Empty),
                ServerUuid = options.ServerUuid
            };

            return metadata;
        }
    }
}
