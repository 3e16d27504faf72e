/*
 * Maps a Kubernetes stateful set list, given as JSON, onto nested classes that Newtonsoft.Json
 * fills by the key names in each JsonProperty. The root holds the list, each Item splits into
 * metadata, spec and status, and the spec reaches pod settings through Template and TemplateSpec.
 * Every property is nullable and ignores nulls, so a missing or null key leaves the property null
 * when read and is left out when written. Metadata is one class shared by the root and every item.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.StatefulSets
{
    /// <summary>
    /// Root of the stateful set list JSON; Items stays null if absent.
    /// </summary>
    public class KubernetesStatefulSetsRoot
    {
        [JsonProperty("apiVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? ApiVersion { get; set; }

        /// <summary>
        /// Items keeps the order of the JSON array, and an empty array gives an empty list rather
        /// than null.
        /// </summary>
        [JsonProperty("items", NullValueHandling = NullValueHandling.Ignore)]
        public List<Item>? Items { get; set; }

        [JsonProperty("kind", NullValueHandling = NullValueHandling.Ignore)]
        public string? Kind { get; set; }

        /// <summary>
        /// Shares the Metadata class with Item, so a field added there is read at both levels.
        /// </summary>
        [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Metadata? Metadata { get; set; }
    }

    /// <summary>
    /// Only anti-affinity is mapped from the affinity block.
    /// </summary>
    public class Affinity
    {
        [JsonProperty("podAntiAffinity", NullValueHandling = NullValueHandling.Ignore)]
        public PodAntiAffinity? PodAntiAffinity { get; set; }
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

        [JsonProperty("namespace", NullValueHandling = NullValueHandling.Ignore)]
        public string? Namespace { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }

    }

    public class PodAntiAffinity
    {
        /// <summary>
        /// The terms stay untyped as List&lt;object&gt;, so Newtonsoft fills each element with a
        /// generic JSON token, not a typed class, and callers can only count them or inspect them
        /// loosely.
        /// </summary>
        [JsonProperty("preferredDuringSchedulingIgnoredDuringExecution", NullValueHandling = NullValueHandling.Ignore)]
        public List<object>? PreferredDuringSchedulingIgnoredDuringExecution { get; set; }

        [JsonProperty("requiredDuringSchedulingIgnoredDuringExecution", NullValueHandling = NullValueHandling.Ignore)]
        public List<object>? RequiredDuringSchedulingIgnoredDuringExecution { get; set; }

    }

    public class Spec
    {
        [JsonProperty("podManagementPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public string? PodManagementPolicy { get; set; }

        /// <summary>
        /// Nullable, so a missing replicas key can be told apart from an explicit zero.
        /// </summary>
        [JsonProperty("replicas", NullValueHandling = NullValueHandling.Ignore)]
        public int? Replicas { get; set; }

        /// <summary>
        /// Holds a second "spec" key, which is mapped by TemplateSpec and not by Spec because its
        /// fields differ.
        /// </summary>
        [JsonProperty("template", NullValueHandling = NullValueHandling.Ignore)]
        public Template? Template { get; set; }

        [JsonProperty("updateStrategy", NullValueHandling = NullValueHandling.Ignore)]
        public UpdateStrategy? UpdateStrategy { get; set; }

    }

    public class Template
    {
        [JsonProperty("spec", NullValueHandling = NullValueHandling.Ignore)]
        public TemplateSpec? Spec { get; set; }

    }

    public class TemplateSpec
    {
        [JsonProperty("affinity", NullValueHandling = NullValueHandling.Ignore)]
        public Affinity? Affinity { get; set; }

        [JsonProperty("dnsPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public string? DnsPolicy { get; set; }

        /// <summary>
        /// Binds to the lowercase key "hostname" through the attribute string, so renaming the
        /// property leaves the mapping unchanged.
        /// </summary>
        [JsonProperty("hostname", NullValueHandling = NullValueHandling.Ignore)]
        public string? HostName { get; set; }

        [JsonProperty("schedulerName", NullValueHandling = NullValueHandling.Ignore)]
        public string? SchedulerName { get; set; }

        [JsonProperty("terminationGracePeriodSeconds", NullValueHandling = NullValueHandling.Ignore)]
        public int? TerminationGracePeriodSeconds { get; set; }

    }

    public class UpdateStrategy
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string? Type { get; set; }

    }

    public class Status
    {
        /// <summary>
        /// Null here means the key was absent or null, not zero, so a comparison with Spec.Replicas
        /// must handle null first.
        /// </summary>
        [JsonProperty("availableReplicas", NullValueHandling = NullValueHandling.Ignore)]
        public int? AvailableReplicas { get; set; }

        [JsonProperty("collisionCount", NullValueHandling = NullValueHandling.Ignore)]
        public int? CollisionCount { get; set; }

        [JsonProperty("currentRevision", NullValueHandling = NullValueHandling.Ignore)]
        public string? CurrentRevision { get; set; }

        [JsonProperty("readyReplicas", NullValueHandling = NullValueHandling.Ignore)]
        public int? ReadyReplicas { get; set; }

        /// <summary>
        /// Kept as the raw revision string from status, with no parsing.
        /// </summary>
        [JsonProperty("updateRevision", NullValueHandling = NullValueHandling.Ignore)]
        public string? UpdateRevision { get; set; }

        [JsonProperty("updatedReplicas", NullValueHandling = NullValueHandling.Ignore)]
        public int? UpdatedReplicas { get; set; }

    }

}
