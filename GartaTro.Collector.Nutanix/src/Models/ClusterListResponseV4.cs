/*
 * Holds the V4 cluster list plus per-cluster stats and rackable units, and flattens them into
 * EndpointsToSerialize under keys such as StatsV4- followed by the dictionary key. TotalItems is
 * always 0.
 */
namespace GartaTro.Collector.Nutanix.Models;

using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Collectors;

[ExcludeFromCodeCoverage]
public class ClusterListResponseV4() : CollectorResponseBase(NutanixResourceType.Cluster)
{
    public List<JObject> Clusters { get; set; } = new();
    public Dictionary<string, JObject> ClusterStats { get; set; } = new();
    public Dictionary<string, JArray> RackableUnits { get; set; } = new();

    public override void CollectEndpoints()
    {
        // Dictionary.Add throws on a repeated key, so CollectEndpoints can run only once per
        // instance.
        EndpointsToSerialize.Add("ListV4", Clusters);

        foreach(var stats in ClusterStats)
        {
            EndpointsToSerialize.Add($"StatsV4-{stats.Key}", stats.Value);
        }

        foreach(var rackableUnit in RackableUnits)
        {
            EndpointsToSerialize.Add($"RackableUnitsV4-{rackableUnit.Key}", rackableUnit.Value);
        }
    }

    public override int TotalItems => 0;
}
