/*
 * Volume attachment list printed by "kubectl get volumeattachments -o json".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.NodeVolumeAttachments
{
    public class KubernetesNodeVolumeAttachmentsRoot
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

        [JsonProperty("deletionGracePeriodSeconds", NullValueHandling = NullValueHandling.Ignore)]
        public int? DeletionGracePeriodSeconds { get; set; }

        [JsonProperty("deletionTimestamp", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? DeletionTimestamp { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }

    }

    public class Spec
    {
        [JsonProperty("attacher", NullValueHandling = NullValueHandling.Ignore)]
        public string? Attacher { get; set; }

        [JsonProperty("nodeName", NullValueHandling = NullValueHandling.Ignore)]
        public string? NodeName { get; set; }

        [JsonProperty("source", NullValueHandling = NullValueHandling.Ignore)]
        public Source? Source { get; set; }

    }

    public class Source
    {
        [JsonProperty("persistentVolumeName", NullValueHandling = NullValueHandling.Ignore)]
        public string? PersistentVolumeName { get; set; }

    }

    public class Status
    {
        [JsonProperty("attached", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Attached { get; set; }

        [JsonProperty("attachmentMetadata", NullValueHandling = NullValueHandling.Ignore)]
        public AttachmentMetadata? AttachmentMetadata { get; set; }

    }

    public class AttachmentMetadata
    {
        [JsonProperty("DEVICEWWN", NullValueHandling = NullValueHandling.Ignore)]
        public string? DEVICEWWN { get; set; }

        [JsonProperty("FCWWPN0", NullValueHandling = NullValueHandling.Ignore)]
        public string? FCWWPN0 { get; set; }

        [JsonProperty("FCWWPN1", NullValueHandling = NullValueHandling.Ignore)]
        public string? FCWWPN1 { get; set; }

        [JsonProperty("LUNADDRESS", NullValueHandling = NullValueHandling.Ignore)]
        public string? LUNADDRESS { get; set; }

        [JsonProperty("PORTAL0", NullValueHandling = NullValueHandling.Ignore)]
        public string? PORTAL0 { get; set; }

        [JsonProperty("PORTAL1", NullValueHandling = NullValueHandling.Ignore)]
        public string? PORTAL1 { get; set; }

        [JsonProperty("TARGET0", NullValueHandling = NullValueHandling.Ignore)]
        public string? TARGET0 { get; set; }

        [JsonProperty("TARGET1", NullValueHandling = NullValueHandling.Ignore)]
        public string? TARGET1 { get; set; }

    }

}
