/*
 * Maps one cluster object from JSON to typed properties, each bound by Newtonsoft.Json to the key
 * in its attribute; absent keys leave null.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.Compellent.Config
{
    public class CompellentFluidFSCluster
    {
        [JsonProperty("clusterId")]
        public string ClusterId { get; set; }

        [JsonProperty("objectType")]
        public string ObjectType { get; set; }

        [JsonProperty("instanceId")]
        public string InstanceId { get; set; }

        [JsonProperty("instanceName")]
        public string InstanceName { get; set; }
    }
}
