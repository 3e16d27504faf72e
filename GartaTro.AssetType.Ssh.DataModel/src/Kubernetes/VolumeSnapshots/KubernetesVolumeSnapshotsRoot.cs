/*
 * Models the JSON list of volume snapshots. The root holds apiVersion, kind, metadata and items.
 * Each Item carries metadata, a Spec naming the source claim and snapshot class, and a Status with
 * the bound content name, readiness and restore size. Newtonsoft fills each property from its
 * JsonProperty key, and NullValueHandling.Ignore leaves a null or absent key at the property's
 * default.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.VolumeSnapshots
{
    public class KubernetesVolumeSnapshotsRoot
    {
        [JsonProperty("apiVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ApiVersion { get; set; }

        /// <summary>
        /// Null when the key is absent, so guard before looping; a JSON empty array gives an empty
        /// list.
        /// </summary>
        [JsonProperty("items", NullValueHandling = NullValueHandling.Ignore)]
        public List<Item>? Items { get; set; }

        [JsonProperty("kind", NullValueHandling = NullValueHandling.Ignore)]
        public string? Kind { get; set; }

        [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Metadata? Metadata { get; set; }
    }

    public class Item
    {
        [JsonProperty("apiVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ApiVersion { get; set; }

        [JsonProperty("kind", NullValueHandling = NullValueHandling.Ignore)]
        public string? Kind { get; set; }

        [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Metadata? Metadata { get; set; }

        [JsonProperty("spec", NullValueHandling = NullValueHandling.Ignore)]
        public Spec? Spec { get; set; }

        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public Status? Status { get; set; }
    }

    public class Metadata
    {
        /// <summary>
        /// Non-nullable DateTime, so a missing value becomes DateTime.MinValue.
        /// </summary>
        [JsonProperty("creationTimestamp", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime CreationTimestamp { get; set; }

        /// <summary>
        /// Stays null when the resource has no finalizers key, not an empty list.
        /// </summary>
        [JsonProperty("finalizers", NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? Finalizers { get; set; }

        /// <summary>
        /// An absent generation reads as 0.
        /// </summary>
        [JsonProperty("generation", NullValueHandling = NullValueHandling.Ignore)]
        public int Generation { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("namespace", NullValueHandling = NullValueHandling.Ignore)]
        public string? Namespace { get; set; }

        [JsonProperty("resourceVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ResourceVersion { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }
    }

    /// <summary>
    /// Names only the claim the snapshot was taken from; the content model's Source holds a volume
    /// handle instead.
    /// </summary>
    public class Source
    {
        [JsonProperty("persistentVolumeClaimName", NullValueHandling = NullValueHandling.Ignore)]
        public string? PersistentVolumeClaimName { get; set; }
    }

    public class Spec
    {
        [JsonProperty("source", NullValueHandling = NullValueHandling.Ignore)]
        public Source? Source { get; set; }

        [JsonProperty("volumeSnapshotClassName", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeSnapshotClassName { get; set; }
    }

    public class Status
    {
        [JsonProperty("boundVolumeSnapshotContentName", NullValueHandling = NullValueHandling.Ignore)]
        public string? BoundVolumeSnapshotContentName { get; set; }

        /// <summary>
        /// False both when the snapshot is not ready and when the key is missing.
        /// </summary>
        [JsonProperty("readyToUse", NullValueHandling = NullValueHandling.Ignore)]
        public bool ReadyToUse { get; set; }

        /// <summary>
        /// Mapped to the key with a capital R, but on reading Newtonsoft falls back to a
        /// case-insensitive match, so a lower-case key also fills it. The value stays text, such as
        /// a quantity like 1Gi, and must be parsed before it can give a byte count.
        /// </summary>
        [JsonProperty("RestoreSize", NullValueHandling = NullValueHandling.Ignore)]
        public string? RestoreSize { get; set; }
    }
}
