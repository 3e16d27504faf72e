/*
 * Replica set list printed by "kubectl get ReplicaSets --all-namespaces -o json".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.ReplicaSets
{
    public class KubernetesReplicaSetsRoot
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

        [JsonProperty("namespace", NullValueHandling = NullValueHandling.Ignore)]
        public string? Namespace { get; set; }

        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public string? Uid { get; set; }

    }

    public class Spec
    {
        [JsonProperty("replicas", NullValueHandling = NullValueHandling.Ignore)]
        public int? Replicas { get; set; }

        [JsonProperty("template", NullValueHandling = NullValueHandling.Ignore)]
        public Template? Template { get; set; }

    }

    public class Template
    {
        [JsonProperty("spec", NullValueHandling = NullValueHandling.Ignore)]
        public TemplateSpec? Spec { get; set; }

    }

    public class TemplateSpec
    {
        [JsonProperty("dnsPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public string? DnsPolicy { get; set; }

        [JsonProperty("hostname", NullValueHandling = NullValueHandling.Ignore)]
        public string? HostName { get; set; }

        [JsonProperty("restartPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public string? RestartPolicy { get; set; }

        [JsonProperty("schedulerName", NullValueHandling = NullValueHandling.Ignore)]
        public string? SchedulerName { get; set; }

        [JsonProperty("terminationGracePeriodSeconds", NullValueHandling = NullValueHandling.Ignore)]
        public int? TerminationGracePeriodSeconds { get; set; }

    }

    public class Status
    {
        [JsonProperty("availableReplicas", NullValueHandling = NullValueHandling.Ignore)]
        public int? AvailableReplicas { get; set; }

        [JsonProperty("fullyLabeledReplicas", NullValueHandling = NullValueHandling.Ignore)]
        public int? FullyLabeledReplicas { get; set; }

        [JsonProperty("readyReplicas", NullValueHandling = NullValueHandling.Ignore)]
        public int? ReadyReplicas { get; set; }

    }

}
