/*
 * Read-only view of one asset connection: its session, its asset type as both an object and an id
 * string, a JSON information document, and the warnings gathered while collecting.
 */
using GartaTro.Collector.Next.AssetType;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IAssetAdaptorInformation : GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        ICollectorSessionInformation Session { get; }
        IAssetTypeInformation AssetType { get; }
        string AssetTypeId { get; }
        JObject Information { get; }
        IEnumerable<AssetAdaptorCollectionWarning> Warnings { get; }
    }
}
