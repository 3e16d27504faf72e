/*
 * Models the JSON list of storage classes. The root holds apiVersion, kind, list metadata and an
 * items list. Each Item describes one class: its provisioner, reclaim and binding policies,
 * expansion flag, metadata and a Parameters object. Newtonsoft fills each property from the key in
 * its JsonProperty attribute, and NullValueHandling.Ignore leaves a null key at the property's
 * default. Item and Metadata share their names with types in the snapshot namespaces, so code
 * importing several of these namespaces must qualify them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.StorageClasses
{
    public class KubernetesStorageClassesRoot
    {
        [JsonProperty("apiVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ApiVersion { get; set; }

        /// <summary>
        /// Null when the key is absent or null, so check it before iterating; a JSON empty array
        /// gives an empty list instead.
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
        /// <summary>
        /// A missing or null key leaves false, so false does not separate an explicit false from an
        /// absent setting.
        /// </summary>
        [JsonProperty("allowVolumeExpansion", NullValueHandling = NullValueHandling.Ignore)]
        public bool AllowVolumeExpansion { get; set; }

        [JsonProperty("apiVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ApiVersion { get; set; }

        [JsonProperty("kind", NullValueHandling = NullValueHandling.Ignore)]
        public string? Kind { get; set; }

        [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Metadata? Metadata { get; set; }

        [JsonProperty("parameters", NullValueHandling = NullValueHandling.Ignore)]
        public Parameters? Parameters { get; set; }

        [JsonProperty("provisioner", NullValueHandling = NullValueHandling.Ignore)]
        public string? Provisioner { get; set; }

        [JsonProperty("reclaimPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public string? ReclaimPolicy { get; set; }

        [JsonProperty("volumeBindingMode", NullValueHandling = NullValueHandling.Ignore)]
        public string? VolumeBindingMode { get; set; }
    }

    public class Metadata
    {
        /// <summary>
        /// Non-nullable, so an absent timestamp reads as DateTime.MinValue.
        /// </summary>
        [JsonProperty("creationTimestamp", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime CreationTimestamp { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("resourceVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ResourceVersion { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }
    }

    /// <summary>
    /// Maps only five provisioner parameter keys. Under Newtonsoft's default handling, any other
    /// parameter keys in the JSON are skipped on reading.
    /// </summary>
    public class Parameters
    {
        /// <summary>
        /// Unlike the other keys, this one starts with a capital letter. On reading, Newtonsoft
        /// also accepts a differently cased key when no exact match exists, but on writing it uses
        /// the capitalised name.
        /// </summary>
        [JsonProperty("FsType", NullValueHandling = NullValueHandling.Ignore)]
        public string? FsType { get; set; }

        [JsonProperty("allowRoot", NullValueHandling = NullValueHandling.Ignore)]
        public string? AllowRoot { get; set; }

        [JsonProperty("arrayID", NullValueHandling = NullValueHandling.Ignore)]
        public string? ArrayID { get; set; }

        [JsonProperty("nasName", NullValueHandling = NullValueHandling.Ignore)]
        public string? NasName { get; set; }

        [JsonProperty("nfsAcls", NullValueHandling = NullValueHandling.Ignore)]
        public string? NfsAcls { get; set; }
    }
}
