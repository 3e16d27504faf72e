using System.Collections.Generic;

using Collector.Next.Interfaces;

namespace Collector.Next.ManifestConsumer
{
    /// <summary>
    /// Represents a container for the information describing an asset type in a collection manifest.
    /// </summary>
    public class AssetTypeInfo : ICollectionAssetTypeInfo
    {
        /// <summary>
        /// Returns the Category associated with the object.
        /// </summary>
        public string Category { get; }
        
        /// <summary>
        /// Returns the Description of the object.
        /// </summary>
        public string Description { get; }
        
        /// <summary>
        /// Returns the Name of the entity.
        /// </summary>
        public string Name { get; }
        
        /// <summary>
        /// Returns the Identifier of the object.
        /// </summary>
        public string Id { get; }
        
        /// <summary>
        /// Returns the unique identifier (UUID) of the entity.
        /// </summary>
        public string Uuid { get; }
        
        /// <summary>
        /// Returns a list of target instances in the collection.
        /// </summary>
        public IList<ICollectionTargetInfo> TargetInstances { get; }
        
        /// <summary>
        /// Construct a <see cref="AssetTypeInfo"/> object to represent an asset type in a collection manifest JSON.
        /// </summary>
        /// <param name="atype">The <see cref="IAssetTypeInformation"/> object to be described.</param>
        public AssetTypeInfo(IAssetTypeInformation atype)
        {
            // Any null along the chain, including a null atype, leaves that field null instead of
            // throwing.
            Category = atype?.TypeCategory?.DisplayName;
            Description = atype?.Description;
            Name = atype?.Name;
            Id = atype?.Id;
            Uuid = atype?.Uuid;
            // The list starts empty and is filled by CollectionInfo as manifest entries are
            // grouped under this type.
            TargetInstances = new List<ICollectionTargetInfo>();
        }
    }
}
