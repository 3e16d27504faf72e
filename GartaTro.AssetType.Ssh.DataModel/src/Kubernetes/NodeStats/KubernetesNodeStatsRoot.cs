/*
 * Node stats summary from "kubectl get --raw /api/v1/nodes/<node>/proxy/stats/summary"; only the
 * per-pod volume figures are mapped.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.NodeStats
{
    public class KubernetesNodeStatsRoot
    {
        [JsonProperty("pods", NullValueHandling = NullValueHandling.Ignore)]
        public List<Pod>? Pods { get; set; }
    }

    public class Pod
    {
        [JsonProperty("podRef", NullValueHandling = NullValueHandling.Ignore)]
        public PodRef? PodRef { get; set; }

        [JsonProperty("volume", NullValueHandling = NullValueHandling.Ignore)]
        public List<Volume>? Volume { get; set; }
    }

    public class PodRef
    {
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("namespace", NullValueHandling = NullValueHandling.Ignore)]
        public string? Namespace { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }
    }

    public class Volume
    {
        [JsonProperty("availableBytes", NullValueHandling = NullValueHandling.Ignore)]
        public long AvailableBytes { get; set; }

        [JsonProperty("capacityBytes", NullValueHandling = NullValueHandling.Ignore)]
        public long CapacityBytes { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("usedBytes", NullValueHandling = NullValueHandling.Ignore)]
        public long UsedBytes { get; set; }
    }
}
