using System;
using System.Collections.Generic;
using System.Linq;

using Collector.Common.Interfaces;
using Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;

namespace Collector.Next.ManifestConsumer
{
    /// <summary>
    /// Represents the information describing a collection manifest.
    /// </summary>
    public class CollectionInfo : ICollectionInfo
    {
        /// <summary>
        /// Returns the ID of the manifest consumer type.
        /// </summary>
        public string ConsumerTypeId { get; }
        
        /// <summary>
        /// Returns the name of the ConsumerType associated with the manifest.
        /// </summary>
        public string ConsumerTypeName { get; }
        
        /// <summary>
        /// Returns a description of the manifest consumer type for the collection.
        /// </summary>
        public string ConsumerTypeDescription { get; }
        
        /// <summary>
        /// Returns the consumer instance ID associated with this collection manifest.
        /// </summary>
        public string ConsumerInstanceId { get; }
        
        /// <summary>
        /// Returns the universally unique identifier (UUID) of the consumer associated with the collection manifest.
        /// </summary>
        public string ConsumerUuid { get; }
        
        /// <summary>
        /// A JObject containing information about the collection system consumer.
        /// </summary>
        public JObject ConsumerInformation { get; }
        
        /// <summary>
        /// Returns the instance ID of the collection session associated with the collection manifest.
        /// </summary>
        public string SessionInstanceId { get; }
        
        /// <summary>
        /// Returns the session UUID associated with the collection manifest.
        /// </summary>
        public string SessionUuid { get; }
        
        /// <summary>
        /// Returns a JObject that represents the collection session configuration.
        /// </summary>
        public JObject SessionConfig { get; }
        
        /// <summary>
        /// Returns information on the computing platform on which a collection manifest consumer is executing.
        /// </summary>
        public IPlatformInfo ExecutionContext { get; }
        
        /// <summary>
        /// Returns the instance ID of the collection manifest.
        /// </summary>
        public string CollectionInstanceId { get; }
        
        /// <summary>
        /// Returns the UUID of the collection.
        /// </summary>
        public string CollectionUuid { get; }
        
        /// <summary>
        /// A <see cref="DateTime"/> object representing the collection start time.
        /// </summary>
        public DateTime CollectionStart { get; }
        
        /// <summary>
        /// Returns the end time of the collection.
        /// </summary>
        public DateTime CollectionEnd { get; }
        
        /// <summary>
        /// Returns a list of collection asset types in the collection.
        /// </summary>
        public IList<ICollectionAssetTypeInfo> Collections { get; }
        
        /// <summary>
        /// Returns the target information for the given adaptor, adding its asset type and target instance when missing.
        /// </summary>
        /// <seealso cref="TargetInfo"/>
        private TargetInfo GetTargetInfo(IAssetAdaptorInformation target)
        {
            // Add the asset type if it isn't already there.
            var atype = Collections.FirstOrDefault(t => t.Uuid == target?.AssetType?.Uuid);

            // Asset types are matched by Uuid only. All adaptors whose asset type Uuid is null, or
            // whose asset type is missing, therefore collapse into one shared entry.
            if (atype == null)
            {
                // A null AssetType still produces an entry, with every descriptive field null.
                atype = new AssetTypeInfo(target?.AssetType);

                Collections.Add(atype);
            }

            // Add the target instance if it isn't already there.
            var instance = atype.TargetInstances.FirstOrDefault(t => t.Uuid == target?.Uuid);

            // Targets are matched by Uuid within their asset type. Two entries from the same
            // adaptor share one TargetInfo, and their items are appended to it.
            if (instance == null)
            {
                instance = new TargetInfo(target);

                atype.TargetInstances.Add(instance);
            }

            // The list may hold other ICollectionTargetInfo implementations, and for those this
            // cast yields null. Only TargetInfo objects are ever added here.
            return instance as TargetInfo;
        }
        
        /// <summary>
        /// Constructs a new instance of the CollectionInfo class with information from a given ManifestConsumerInformation object.
        /// </summary>
        /// <param name="consumer"> The ManifestConsumerInformation object to be used to construct the CollectionInfo object.</param>
        public CollectionInfo(IManifestConsumerInformation consumer)
        {
            SessionInstanceId = consumer?.Session?.InstanceId;
            SessionUuid = consumer?.Session?.Uuid;
            SessionConfig = consumer?.Session?.Config;
            ExecutionContext = consumer?.Session?.ExecutionContext;
            ConsumerTypeId = consumer?.ConsumerType?.Id;
            ConsumerTypeName = consumer?.ConsumerType?.Name;
            ConsumerTypeDescription = consumer?.ConsumerType?.Description;
            ConsumerInstanceId = consumer?.InstanceId;
            ConsumerUuid = consumer?.Uuid;
            ConsumerInformation = consumer?.Information;
            CollectionInstanceId = consumer?.Manifest?.InstanceId;
            CollectionUuid = consumer?.Manifest?.Uuid;
            // A missing consumer, manifest or timestamp becomes DateTime.MinValue, so this never
            // throws but can report a zero start time.
            CollectionStart = consumer?.Manifest?.CollectionStartTimestamp ?? DateTime.MinValue;
            CollectionEnd = consumer?.Manifest?.CollectionEndTimestamp ?? DateTime.MinValue;
            Collections = new List<ICollectionAssetTypeInfo>();

            // With no entries, Collections stays an empty list rather than null.
            if (consumer?.Manifest?.Entries != null)
            {
                foreach (var entry in consumer?.Manifest?.Entries)
                {
                    // The cast assumes every entry is an IManifestEntryInformation. Anything else
                    // becomes null here, and the SourceInstance access then throws
                    // NullReferenceException.
                    var ti = GetTargetInfo((entry as IManifestEntryInformation).SourceInstance);

                    // Grouping follows manifest order: each entry lands under its asset type and
                    // then its target, and items keep their original sequence.
                    ti.Items.Add(new CollectionItemInfo(entry));
                }
            }
        }
    }
}
