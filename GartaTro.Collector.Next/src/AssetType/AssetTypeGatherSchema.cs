/*
 * Mutable description of one gather operation: its type name and accepted options class.
 */
using System;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.AssetType
{
    public class AssetTypeGatherSchema : IAssetTypeGatherSchema
    {
        public string GatherType { get; set; }

        public Type OptionsClass { get; set; }

        public AssetTypeGatherSchema()
        {
        }
    }
}
