/*
 * Base for collector responses: each subclass registers its payloads in EndpointsToSerialize
 * through CollectEndpoints and reports TotalItems. All three base members are JsonIgnore, so
 * Json.NET leaves them out of the object's own JSON.
 */
using GartaTro.Collector.Nutanix.Utilities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public abstract class CollectorResponseBase
    {
        [JsonIgnore]
        public Dictionary<string, object> EndpointsToSerialize { get; set; } = new Dictionary<string, object>();

        protected CollectorResponseBase(ResourceType resourceType)
        {
            Guard.ArgumentIsNotNull(resourceType, nameof(resourceType));
            ResourceType = resourceType;
        }

        [JsonIgnore]
        public ResourceType ResourceType { get; }

        [JsonIgnore]
        public abstract int TotalItems { get; }

        public abstract void CollectEndpoints();
    }
}
