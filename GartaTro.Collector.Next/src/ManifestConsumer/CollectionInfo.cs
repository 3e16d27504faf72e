/*
 * Turns one manifest consumer's description into a read-only snapshot. Session, consumer type and
 * manifest metadata are copied into properties, and the manifest entries are grouped into a tree
 * of asset type, then target instance, then items. The constructor walks the entries in order and
 * calls GetTargetInfo for each entry's source instance. GetTargetInfo finds or creates the
 * asset-type node in Collections and the target node beneath it, both matched by Uuid. Any missing
 * link in the input chain yields null strings, an empty JSON object for the session config,
 * DateTime.MinValue timestamps and an empty Collections list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Next.ManifestConsumer
{
    public class CollectionInfo : ICollectionInfo
    {
        public String ConsumerTypeId { get; }
        public String ConsumerTypeName { get; }
        public String ConsumerTypeDescription { get; }
        public String ConsumerInstanceId { get; }
        public String ConsumerUuid { get; }
        public JObject ConsumerInformation { get; }

        public String SessionInstanceId { get; }
        public String SessionUuid { get; }
        public JObject SessionConfig { get; }

        public IPlatformInfo ExecutionContext { get; }

        public String CollectionInstanceId { get; }
        public String CollectionUuid { get; }
        public DateTime CollectionStart { get; }
        public DateTime CollectionEnd { get; }

        public IList<ICollectionAssetTypeInfo> Collections { get; }

        private TargetInfo GetTargetInfo(IAssetAdaptorInformation target)
        {
            // Both lookups compare by Uuid. A null target or asset type gives a null key, so such
            // entries join whichever group already has a null Uuid.
            var assetTypeInfo = Collections.FirstOrDefault(t => t.Uuid == target?.AssetType?.Uuid);
            if (assetTypeInfo == null)
            {
                assetTypeInfo = new AssetTypeInfo(target?.AssetType);
                Collections.Add(assetTypeInfo);
            }
            var targetInfo = assetTypeInfo.TargetInstances.FirstOrDefault(t => t.Uuid == target?.Uuid);
            if (targetInfo == null)
            {
                targetInfo = new TargetInfo(target);
                assetTypeInfo.TargetInstances.Add(targetInfo);
            }

            return targetInfo as TargetInfo;
        }

        public CollectionInfo(IManifestConsumerInformation consumer)
        {
            SessionInstanceId = consumer?.Session?.InstanceId;
            SessionUuid = consumer?.Session?.Uuid;
            SessionConfig = JObject.FromObject(consumer?.Session?.Config ?? new object());
            ExecutionContext = consumer?.Session?.ExecutionContext;

            ConsumerTypeId = consumer?.ConsumerType?.Id;
            ConsumerTypeName = consumer?.ConsumerType?.Name;
            ConsumerTypeDescription = consumer?.ConsumerType?.Description;
            ConsumerInstanceId = consumer?.InstanceId;
            ConsumerUuid = consumer?.Uuid;
            ConsumerInformation = consumer?.Information;

            CollectionInstanceId = consumer?.Manifest?.InstanceId;
            CollectionUuid = consumer?.Manifest?.Uuid;
            CollectionStart = consumer?.Manifest?.CollectionStartTimestamp ?? DateTime.MinValue;
            CollectionEnd = consumer?.Manifest?.CollectionEndTimestamp ?? DateTime.MinValue;

            // Must be created before the loop, since GetTargetInfo searches it and appends to it.
            Collections = new List<ICollectionAssetTypeInfo>();
            var entries = consumer?.Manifest?.Entries;
            if (entries != null)
            {
                foreach (var entry in entries)
                {
                    // Items keep manifest order within their target, and entries that share a
                    // source Uuid end up in one target node.
                    GetTargetInfo(entry.SourceInstance).Items.Add(new CollectionItemInfo(entry));
                }
            }
        }
    }
}
