using Newtonsoft.Json;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.StatefulSets
{
    /// <summary>
    /// Root of the stateful set list JSON; Items stays null if absent.
    /// </summary>
    public class KubernetesStatefulSetsRoot
    {
        [JsonProperty("apiVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ApiVersion { get; set; }

        [JsonProperty("items", NullValueHandling = NullValueHandling.Ignore)]
        public List<Item>? Items { get; set; }

        [JsonProperty("kind", NullValueHandling = NullValueHandling.Ignore)]
        public string? Kind { get; set; }

        [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Metadata? Metadata { get; set; }
    }

    /// <summary>
    /// Only anti-affinity is mapped from the affinity block.
    /// </summary>
    public class Affinity
    {
        [JsonProperty("podAntiAffinity", NullValueHandling = NullValueHandling.Ignore)]
        public PodAntiAffinity? PodAntiAffinity { get; set; }
    }
}
