/*
 * Lists the classes an asset type uses for config and information, together with the gather and
 * query schemas it supports.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IAssetTypeSchema
    {
        System.Type ConfigClass { get; }
        System.Type InformationClass { get; }
        IEnumerable<IAssetTypeGatherSchema> GatherTypes { get; }
        IEnumerable<IAssetTypeQuerySchema> QueryTypes { get; }
    }
}
