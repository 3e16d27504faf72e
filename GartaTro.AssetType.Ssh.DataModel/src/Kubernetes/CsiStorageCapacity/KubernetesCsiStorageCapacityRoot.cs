/*
 * Capacity list printed by "kubectl get CSIStorageCapacities -o json"; capacity and size are quantities such as "10Gi".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.CsiStorageCapacity
{
    public class KubernetesCsiStorageCapacityRoot
    {
        [JsonProperty("items", NullValueHandling = NullValueHandling.Ignore)]
        public List<Item>? Items { get; set; }

    }

    public class Item
    {
        [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Metadata? Metadata { get; set; }

        [JsonProperty("capacity", NullValueHandling = NullValueHandling.Ignore)]
        public string? Capacity { get; set; }

        [JsonProperty("maximumVolumeSize", NullValueHandling = NullValueHandling.Ignore)]
        public string? MaximumVolumeSize { get; set; }

        [JsonProperty("storageClassName", NullValueHandling = NullValueHandling.Ignore)]
        public string? StorageClassName { get; set; }

        /// <summary>
        /// The capacity fields stand at the top of the object; the collector reads them through
        /// Spec, which is this same object.
        /// </summary>
        [JsonIgnore]
        public Item Spec => this;

    }

    public class Metadata
    {
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("namespace", NullValueHandling = NullValueHandling.Ignore)]
        public string? Namespace { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }

    }

}
