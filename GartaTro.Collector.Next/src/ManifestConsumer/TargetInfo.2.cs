/*
 * Describes an asset adaptor as a collection target. It takes the adaptor's instance id, uuid,
 * information and warnings, each left null when the adaptor is null, and starts with an empty,
 * mutable item list.
 */
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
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
            Items = new List<ICollectionItemInfo>();
        }
    }
}
