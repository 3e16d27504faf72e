/*
 * Node list printed by "kubectl get nodes -o json"; only the fields the SSH collector reads are mapped.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.Nodes
{
    public class KubernetesNodeRoot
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
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }

        [JsonProperty("creationTimestamp", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreationTimestamp { get; set; }

        [JsonProperty("annotations", NullValueHandling = NullValueHandling.Ignore)]
        public Annotations? Annotations { get; set; }

        [JsonProperty("labels", NullValueHandling = NullValueHandling.Ignore)]
        public Labels? Labels { get; set; }
    }

    public class Annotations
    {
        [JsonProperty("projectcalico.org/IPv4Address", NullValueHandling = NullValueHandling.Ignore)]
        public string? ProjectcalicoOrgIPv4Address { get; set; }
    }

    public class Labels
    {
        /// <summary>
        /// Present (usually empty) only on control-plane nodes.
        /// </summary>
        [JsonProperty("node-role.kubernetes.io/control-plane", NullValueHandling = NullValueHandling.Ignore)]
        public string? NodeRoleKubernetesIoControlPlane { get; set; }
    }

    public class Spec
    {
        [JsonProperty("podCIDR", NullValueHandling = NullValueHandling.Ignore)]
        public string? PodCIDR { get; set; }

        [JsonProperty("providerID", NullValueHandling = NullValueHandling.Ignore)]
        public string? ProviderId { get; set; }
    }

    public class Status
    {
        [JsonProperty("addresses", NullValueHandling = NullValueHandling.Ignore)]
        public List<Address>? Addresses { get; set; }

        [JsonProperty("allocatable", NullValueHandling = NullValueHandling.Ignore)]
        public Capacity? Allocatable { get; set; }

        [JsonProperty("capacity", NullValueHandling = NullValueHandling.Ignore)]
        public Capacity? Capacity { get; set; }

        [JsonProperty("conditions", NullValueHandling = NullValueHandling.Ignore)]
        public List<Condition>? Conditions { get; set; }

        [JsonProperty("images", NullValueHandling = NullValueHandling.Ignore)]
        public List<Image>? Images { get; set; }

        [JsonProperty("nodeInfo", NullValueHandling = NullValueHandling.Ignore)]
        public NodeInfo? NodeInfo { get; set; }

        [JsonProperty("volumesAttached", NullValueHandling = NullValueHandling.Ignore)]
        public List<VolumeAttached>? VolumesAttached { get; set; }

        [JsonProperty("volumesInUse", NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? VolumesInUse { get; set; }
    }

    public class Address
    {
        [JsonProperty("address", NullValueHandling = NullValueHandling.Ignore)]
        public string? AddressValue { get; set; }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string? Type { get; set; }
    }

    /// <summary>
    /// Quantities as kubectl prints them, e.g. "4", "250m", "16384Ki".
    /// </summary>
    public class Capacity
    {
        [JsonProperty("cpu", NullValueHandling = NullValueHandling.Ignore)]
        public string? Cpu { get; set; }

        [JsonProperty("ephemeral-storage", NullValueHandling = NullValueHandling.Ignore)]
        public string? EphemeralStorage { get; set; }

        [JsonProperty("memory", NullValueHandling = NullValueHandling.Ignore)]
        public string? Memory { get; set; }

        [JsonProperty("pods", NullValueHandling = NullValueHandling.Ignore)]
        public string? Pods { get; set; }
    }

    public class Image
    {
        [JsonProperty("names", NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? Names { get; set; }

        [JsonProperty("sizeBytes", NullValueHandling = NullValueHandling.Ignore)]
        public long SizeBytes { get; set; }
    }

    public class NodeInfo
    {
        [JsonProperty("architecture", NullValueHandling = NullValueHandling.Ignore)]
        public string? Architecture { get; set; }

        [JsonProperty("containerRuntimeVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ContainerRuntimeVersion { get; set; }

        [JsonProperty("kubeProxyVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? KubeProxyVersion { get; set; }

        [JsonProperty("kubeletVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? KubeletVersion { get; set; }

        [JsonProperty("machineID", NullValueHandling = NullValueHandling.Ignore)]
        public string? MachineID { get; set; }

        [JsonProperty("operatingSystem", NullValueHandling = NullValueHandling.Ignore)]
        public string? OperatingSystem { get; set; }

        [JsonProperty("osImage", NullValueHandling = NullValueHandling.Ignore)]
        public string? OsImage { get; set; }

        [JsonProperty("systemUUID", NullValueHandling = NullValueHandling.Ignore)]
        public string? SystemUUID { get; set; }
    }

    public class VolumeAttached
    {
        [JsonProperty("devicePath", NullValueHandling = NullValueHandling.Ignore)]
        public string? DevicePath { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }
    }
}
