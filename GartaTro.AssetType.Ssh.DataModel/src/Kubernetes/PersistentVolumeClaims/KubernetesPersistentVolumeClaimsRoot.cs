/*
 * Claim list printed by "kubectl get PersistentVolumeclaims --all-namespaces -o json".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumeClaims
{
    public class KubernetesPersistentVolumeClaimsRoot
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

        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public Status? Status { get; set; }

    }

    public class Metadata
    {
        [JsonProperty("creationTimestamp", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreationTimestamp { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("namespace", NullValueHandling = NullValueHandling.Ignore)]
        public string? Namespace { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }

    }

    public class Spec
    {
        [JsonProperty("accessModes", NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? AccessModes { get; set; }

        [JsonProperty("storageClassName", NullValueHandling = NullValueHandling.Ignore)]
        public string? StorageClassName { get; set; }

        [JsonProperty("volumeMode", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeMode { get; set; }

        [JsonProperty("volumeName", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeName { get; set; }

    }

    public class Status
    {
        [JsonProperty("capacity", NullValueHandling = NullValueHandling.Ignore)]
        public Capacity? Capacity { get; set; }

        [JsonProperty("phase", NullValueHandling = NullValueHandling.Ignore)]
        public string? Phase { get; set; }

    }

    public class Capacity
    {
        [JsonProperty("storage", NullValueHandling = NullValueHandling.Ignore)]
        public string? Storage { get; set; }

    }

}
