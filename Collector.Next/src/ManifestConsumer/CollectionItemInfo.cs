using System.Collections.Generic;

using Collector.Next.Interfaces;

namespace Collector.Next.ManifestConsumer
{
    /// <summary>
    /// Provides information about a collection item.
    /// </summary>
    public class CollectionItemInfo : ICollectionItemInfo
    {
        /// <summary>
        /// Returns the unique identifier for the instance of the object.
        /// </summary>
        public string Id { get; }
       
        /// <summary>
        /// Gets the UUID of the collection item.
        /// </summary>
        public string Uuid { get; }
        
        /// <summary>
        /// Name of the collection item.
        /// </summary>
        public string Name { get; }
        
        /// <summary>
        /// The name or location of the target folder where the item will be stored.
        /// </summary>
        public string TargetFolder { get; }
        
        /// <summary>
        /// Returns the local file name of the collection item.
        /// </summary>
        public string LocalFileName { get; }
        
        /// <summary>
        /// The type of collection item.
        /// </summary>
        public string Type { get; }
        
        /// <summary>
        /// The format of the collection item.
        /// </summary>
        public string Format { get; }
        
        /// <summary>
        /// A string indicating the encoding used for the collection item information.
        /// </summary>
        public string Encoding { get; }
        
        /// <summary>
        /// Gets a bool that determines whether the collection item can be compressed.
        /// </summary>
        public bool Compressible { get; }
        
        /// <summary>
        /// Returns the size of the collection item.
        /// </summary>
        public long Size { get; }
        
        /// <summary>
        /// Gets the attributes dictionary containing the attributes of the collection item.
        /// </summary>
        public IDictionary<string, string> Attributes { get; }
        
        /// <summary>
        /// Constructs a new instance of CollectionItemInfo by setting its properties from an IManifestEntryInformation parameter.
        /// </summary>
        /// <param name="entry">A IManifestEntryInformation object from which to set the properties.</param>
        public CollectionItemInfo(IManifestEntryInformation entry)
        {
            // A null entry produces an item with all strings null, Compressible false and Size 0,
            // instead of throwing.
            Id = entry?.InstanceId;
            Uuid = entry?.Uuid;
            Name = entry?.Name;
            LocalFileName = entry?.LocalFileName;
            Type = entry?.FileType;
            Format = entry?.FileFormat;
            Encoding = entry?.FileEncoding;
            // An unknown compressibility counts as not compressible.
            Compressible = entry?.IsCompressible ?? false;
            // The dictionary reference is shared with the entry and not copied, so later changes
            // to the entry's attributes show here too.
            Attributes = entry?.Attributes;
            TargetFolder = entry?.TargetFolder;
            // A missing size reads as 0, so a zero Size does not prove the file is empty.
            Size = entry?.Size ?? 0L;
        }
    }
}
