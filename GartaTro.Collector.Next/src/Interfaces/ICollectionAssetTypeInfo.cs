/*
 * One asset type in the output tree: its category, description, name, id and UUID, plus the target
 * instances gathered for it.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
namespace GartaTro.Collector.Next.Interfaces
{
    public interface ICollectionAssetTypeInfo
    {
        string Category { get; }
        string Description { get; }
        string Name { get; }
        string Id { get; }
        string Uuid { get; }
        IList<ICollectionTargetInfo> TargetInstances { get; }
    }

}
