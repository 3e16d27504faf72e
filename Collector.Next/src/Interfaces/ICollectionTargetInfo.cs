using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Collector.Next.Interfaces
{
    /// <summary>
    /// Information about a target that supplied asset 
    /// </summary>
    public interface ICollectionTargetInfo 
    {
        /// <summary>
        /// The Id of the target provided by the Target Infomation API 
        /// which can be used to enumerate additional assets 
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The Uuid of the target provided by the Target Infomation API 
        /// which can be used to enumerate additional assets 
        /// </summary>
        string Uuid { get; }

        /// <summary>
        /// The serialized JSON object providing the baseline collection 
        /// details for the asset details in "Items" 
        /// </summary>
        JObject Information { get; }

        /// <summary>
        /// The collection of items uploaded to the target 
        /// </summary>
        List<ICollectionItemInfo> Items { get; }
    }
}
