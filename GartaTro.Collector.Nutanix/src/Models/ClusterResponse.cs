/*
 * Holds one cluster's information, rackable units and stats, and exposes them under three fixed
 * keys for serialization.
 */
namespace GartaTro.Collector.Nutanix.Models;

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Collectors;
using Newtonsoft.Json.Linq;

[ExcludeFromCodeCoverage]
public class ClusterResponse() : CollectorResponseBase(NutanixResourceType.Cluster)
{
    public JObject Information { get; set; } = new();
    public List<JObject> RackableUnits { get; set; } = new();
    public List<Stats>? Stats { get; set; } = new();

    public override void CollectEndpoints()
    {
        EndpointsToSerialize.Add("Information", Information); 

        EndpointsToSerialize.Add("RackableUnits", RackableUnits);

        EndpointsToSerialize.Add("Stats", Stats);
    }

    /// <summary>
    /// Non-empty Information with 2 units and 3 stats counts as 1 + 2 + 3 = 6; a null Stats adds 0.
    /// </summary>
    public override int TotalItems => 
        (Information.Count > 0 ? 1 : 0) +
        RackableUnits.Count +
        (Stats?.Count ?? 0);
}
