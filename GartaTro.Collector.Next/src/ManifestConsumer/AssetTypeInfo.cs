/*
 * Copies the descriptive fields of an asset type into a read-only summary and starts an empty list
 * for the targets of that type.
 */
using System.Collections.Generic;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.ManifestConsumer
{
    public class AssetTypeInfo : ICollectionAssetTypeInfo
    {
        public AssetTypeInfo(IAssetTypeInformation atype)
        {
            // A null asset type, or a null category, leaves the matching fields null instead of
            // throwing.
            Category = atype?.TypeCategory?.DisplayName;
            Description = atype?.Description;
            Name = atype?.Name;
            Id = atype?.Id;
            Uuid = atype?.Uuid;
            TargetInstances = new List<ICollectionTargetInfo>();
        }

        public string Category { get; }
        public string Description { get; }
        public string Name { get; }
        public string Id { get; }
        public string Uuid { get; }

        public IList<ICollectionTargetInfo> TargetInstances { get; }
    }
}
