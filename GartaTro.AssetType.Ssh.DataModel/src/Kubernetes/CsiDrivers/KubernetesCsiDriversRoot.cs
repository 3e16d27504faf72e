/*
 * CSI driver list printed by "kubectl get CSIDrivers -o json".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.CsiDrivers
{
    public class KubernetesCsiDriversRoot
    {
        [JsonProperty("items", NullValueHandling = NullValueHandling.Ignore)]
        public List<Item>? Items { get; set; }

    }

    public class Item
    {
        [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Metadata? Metadata { get; set; }

        [JsonProperty("spec", NullValueHandling = NullValueHandling.Ignore)]
        public Spec? Spec { get; set; }

    }

    public class Metadata
    {
        [JsonProperty("creationTimestamp", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreationTimestamp { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }

    }

    public class Spec
    {
        [JsonProperty("attachRequired", NullValueHandling = NullValueHandling.Ignore)]
        public bool? AttachRequired { get; set; }

        [JsonProperty("fsGroupPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsGroupPolicy { get; set; }

        [JsonProperty("storageCapacity", NullValueHandling = NullValueHandling.Ignore)]
        public bool? StorageCapacity { get; set; }

        [JsonProperty("volumeLifecycleModes", NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? VolumeLifecycleModes { get; set; }

    }

}
