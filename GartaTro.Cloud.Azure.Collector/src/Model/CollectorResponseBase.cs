using System.Collections.Generic;
using GartaTro.Cloud.Azure.Collector.Utilities;
using Newtonsoft.Json;

namespace GartaTro.Cloud.Azure.Collector.Model
{
    /// <summary>
    /// What one collector gathered: its kind, its outcome and what the inventory holds for it
    /// (Content). The resources are Resource Manager's own models, written as the SDK holds them.
    /// </summary>
    public abstract class CollectorResponseBase
    {
        protected CollectorResponseBase(ResourceGroup resourceGroup)
        {
            Guard.ArgumentIsNotNull(resourceGroup, nameof(resourceGroup));
            ResourceGroup = resourceGroup;
        }

        [JsonIgnore]
        public ResourceGroup ResourceGroup { get; }

        [JsonIgnore]
        public StatusType Status { get; set; } = StatusType.Success;

        [JsonIgnore]
        public abstract int TotalItems { get; }

        [JsonIgnore]
        public abstract object Content { get; }
    }

    /// <summary>
    /// A kind whose inventory entry is the plain list of its resources.
    /// </summary>
    public abstract class ResourceListResponse<TItem> : CollectorResponseBase
    {
        protected ResourceListResponse(ResourceGroup resourceGroup) : base(resourceGroup)
        {
        }

        public List<TItem> Items { get; } = new List<TItem>();

        public override int TotalItems => Items.Count;

        public override object Content => Items;
    }
}
