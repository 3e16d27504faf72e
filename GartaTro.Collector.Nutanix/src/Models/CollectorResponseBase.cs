/*
 * Base for collected results. Subclasses fill EndpointsToSerialize in CollectEndpoints and report
 * TotalItems. The JsonIgnore attributes keep these bookkeeping members, and the required
 * ResourceType, out of serialized output.
 */
namespace GartaTro.Collector.Nutanix.Models;

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Utilities;

[ExcludeFromCodeCoverage]
public abstract class CollectorResponseBase
{
    [JsonIgnore]
    public abstract int TotalItems { get; }

    public abstract void CollectEndpoints();
    
    [JsonIgnore]
    public Dictionary<string, object> EndpointsToSerialize { get; set; } = new();

    protected CollectorResponseBase(ResourceType resourceType)
    {
        Guard.ArgumentIsNotNull(resourceType, nameof(resourceType));

        ResourceType = resourceType;
    }

    [JsonIgnore]
    public ResourceType ResourceType { get; }
}
