/*
 * One entry of a pod's spec.volumes list as kubectl and the API server print it. Only the name and
 * a claim source are mapped; the key of any other source (emptyDir, configMap, hostPath...) is kept
 * so that VolumeType can name it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.AssetType.Kubernetes.DataModel.JsonSourceModels.Pods
{
    public class Volume
    {
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("persistentVolumeClaim", NullValueHandling = NullValueHandling.Ignore)]
        public PersistentVolumeClaim PersistentVolumeClaim { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> OtherSources { get; set; }

        /// <summary>
        /// The volume source with its first letter raised, e.g. "PersistentVolumeClaim" or "EmptyDir".
        /// </summary>
        [JsonIgnore]
        public string VolumeType
        {
            get
            {
                if (PersistentVolumeClaim != null)
                    return "PersistentVolumeClaim";
                var key = OtherSources?.Keys.FirstOrDefault();
                return string.IsNullOrEmpty(key) ? null : char.ToUpperInvariant(key[0]) + key.Substring(1);
            }
        }
    }

    public class PersistentVolumeClaim
    {
        [JsonProperty("claimName", NullValueHandling = NullValueHandling.Ignore)]
        public string ClaimName { get; set; }

        [JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
        public bool ReadOnly { get; set; }
    }
}
