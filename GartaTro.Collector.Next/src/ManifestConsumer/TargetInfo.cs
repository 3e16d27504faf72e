/*
 * Holds one collection target built from an asset adaptor: its instance id, Uuid, information and
 * warnings come from the adaptor, and Items starts empty for callers to fill.
 */
using System.Collections.Generic;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Next.ManifestConsumer
{
    public class TargetInfo : ICollectionTargetInfo
    {
        public string Id { get; }
        public string Uuid { get; }
        public JObject Information { get; }

        public List<ICollectionItemInfo> Items { get; }

        public IEnumerable<AssetAdaptorCollectionWarning> Warnings { get; }

        public TargetInfo(IAssetAdaptorInformation adaptor)
        {
            Id = adaptor?.InstanceId;
            Uuid = adaptor?.Uuid;
            Information = adaptor?.Information;
            Warnings = adaptor?.Warnings;
            // Items is never null, even when adaptor is null.
            Items = new List<ICollectionItemInfo>();
        }
    }
}
