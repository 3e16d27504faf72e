/*
 * Models the JSON list of volume snapshot contents. The root holds an items list, and each Item
 * carries metadata with annotations and deletion details, a Spec with the deletion policy, driver,
 * volume handle source, class and a reference back to its snapshot, and a Status with readiness,
 * restore size, snapshot handle and creation time. Newtonsoft fills properties by their
 * JsonProperty keys, and NullValueHandling.Ignore leaves null or absent keys at their defaults.
 * Several type names repeat those in the snapshot and storage-class namespaces, so qualify them
 * when the namespaces are combined.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.VolumeSnapshotsContent
{
    public class KubernetesVolumeSnapshotsContentRoot
    {
        [JsonProperty("apiVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ApiVersion { get; set; }

        /// <summary>
        /// Null when the key is absent, so check before iterating.
        /// </summary>
        [JsonProperty("items", NullValueHandling = NullValueHandling.Ignore)]
        public List<Item>? Items { get; set; }

        [JsonProperty("kind", NullValueHandling = NullValueHandling.Ignore)]
        public string? Kind { get; set; }

        [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Metadata? Metadata { get; set; }
    }

    /// <summary>
    /// Maps a single annotation key, kept as its raw string; every other annotation on the object
    /// is skipped on reading.
    /// </summary>
    public class Annotations
    {
        [JsonProperty("snapshot.storage.kubernetes.io/volumesnapshot-being-deleted", NullValueHandling = NullValueHandling.Ignore)]
        public string? SnapshotStorageKubernetesIoVolumesnapshotBeingDeleted { get; set; }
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
        [JsonProperty("annotations", NullValueHandling = NullValueHandling.Ignore)]
        public Annotations? Annotations { get; set; }

        [JsonProperty("creationTimestamp", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime CreationTimestamp { get; set; }

        /// <summary>
        /// An int that defaults to 0 when absent, so 0 does not separate a zero grace period from
        /// an unset one.
        /// </summary>
        [JsonProperty("deletionGracePeriodSeconds", NullValueHandling = NullValueHandling.Ignore)]
        public int DeletionGracePeriodSeconds { get; set; }

        /// <summary>
        /// Non-nullable DateTime, so content that is not being deleted, and so has no
        /// deletionTimestamp, reads DateTime.MinValue here.
        /// </summary>
        [JsonProperty("deletionTimestamp", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime DeletionTimestamp { get; set; }

        /// <summary>
        /// Null when no finalizers key is present.
        /// </summary>
        [JsonProperty("finalizers", NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? Finalizers { get; set; }

        [JsonProperty("generation", NullValueHandling = NullValueHandling.Ignore)]
        public int Generation { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("resourceVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ResourceVersion { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }
    }

    /// <summary>
    /// Holds the storage driver's volume handle, not a claim name as in the snapshot model's
    /// Source.
    /// </summary>
    public class Source
    {
        [JsonProperty("volumeHandle", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeHandle { get; set; }
    }

    public class Spec
    {
        [JsonProperty("deletionPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public string? DeletionPolicy { get; set; }

        [JsonProperty("driver", NullValueHandling = NullValueHandling.Ignore)]
        public string? Driver { get; set; }

        [JsonProperty("source", NullValueHandling = NullValueHandling.Ignore)]
        public Source? Source { get; set; }

        [JsonProperty("volumeSnapshotClassName", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeSnapshotClassName { get; set; }

        /// <summary>
        /// Reference from this content back to the VolumeSnapshot it is bound to, identified by
        /// name, namespace and uid.
        /// </summary>
        [JsonProperty("volumeSnapshotRef", NullValueHandling = NullValueHandling.Ignore)]
        public VolumeSnapshotRef? VolumeSnapshotRef { get; set; }
    }

    public class Status
    {
        /// <summary>
        /// Typed as object, so Newtonsoft stores whatever the JSON holds, such as a boxed number or
        /// string, with no conversion to a time; readers must check its runtime type.
        /// </summary>
        [JsonProperty("creationTime", NullValueHandling = NullValueHandling.Ignore)]
        public object CreationTime { get; set; }

        [JsonProperty("readyToUse", NullValueHandling = NullValueHandling.Ignore)]
        public bool ReadyToUse { get; set; }

        /// <summary>
        /// A double here, while the snapshot model keeps restore size as text; an absent key reads
        /// 0.
        /// </summary>
        [JsonProperty("restoreSize", NullValueHandling = NullValueHandling.Ignore)]
        public double RestoreSize { get; set; }

        /// <summary>
        /// Declared as a non-nullable string, but it still holds null when the key is absent,
        /// because Ignore skips the assignment.
        /// </summary>
        [JsonProperty("snapshotHandle", NullValueHandling = NullValueHandling.Ignore)]
        public string SnapshotHandle { get; set; }
    }

    public class VolumeSnapshotRef
    {
        /// <summary>
        /// Together with name, namespace and uid, identifies the referenced snapshot object; each
        /// field is null when its key is missing.
        /// </summary>
        [JsonProperty("apiVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ApiVersion { get; set; }

        [JsonProperty("kind", NullValueHandling = NullValueHandling.Ignore)]
        public string? Kind { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("namespace", NullValueHandling = NullValueHandling.Ignore)]
        public string? Namespace { get; set; }

        [JsonProperty("resourceVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ResourceVersion { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }
    }


}
