/*
 * One target instance in the output tree: its id and UUID, its JSON information, the items
 * gathered from it and any warnings raised for it.
 */
using GartaTro.Collector.Next.AssetType;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GartaTro.Collector.Next.Interfaces
{

    public interface ICollectionTargetInfo
    {
        string Id { get; }
        string Uuid { get; }
        JObject Information { get; }
        List<ICollectionItemInfo> Items { get; }
        IEnumerable<AssetAdaptorCollectionWarning> Warnings { get; }
    }
}
