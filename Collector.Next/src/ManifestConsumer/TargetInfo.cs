using System.Collections.Generic;

using Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;

namespace Collector.Next.ManifestConsumer
{
    
    /// <summary>
    /// Represents a class containing information about a target in the form of ICollectionTargetInfo.
    /// </summary>
    public class TargetInfo : ICollectionTargetInfo
    {
        /// <summary>
        /// Returns the Id associated with the object.
        /// </summary>
        public string Id { get; }
        
        /// <summary>
        /// Gets the UUID, a unique identifier for the instance.
        /// </summary>
        public string Uuid { get; }
        
        /// <summary>
        /// Returns a JObject containing information about the instance.
        /// </summary>
        public JObject Information { get; }
        
        /// <summary>
        /// A list of <see cref="ICollectionItemInfo">ICollectionItemInfo</see> objects representing items in a collection.
        /// </summary>
        public List<ICollectionItemInfo> Items { get; }
        
        /// <summary>
        /// Construct a new instance of the TargetInfo class to represent details about a target source involved in a Collection Session.
        /// </summary>
        /// <param name="adaptor">An IAssetAdaptorInformation object containing information about the asset adaptor used in the Collection Session.</param>
        public TargetInfo(IAssetAdaptorInformation adaptor)
        {
            // A null adaptor produces a target with null Id, Uuid and Information, but still with
            // an empty Items list ready to fill.
            Id = adaptor?.InstanceId;
            Uuid = adaptor?.Uuid;
            Information = adaptor?.Information;
            // Items is exposed as a concrete List and filled from outside by CollectionInfo rather
            // than by this class.
            Items = new List<ICollectionItemInfo>();
        }
    }
}
