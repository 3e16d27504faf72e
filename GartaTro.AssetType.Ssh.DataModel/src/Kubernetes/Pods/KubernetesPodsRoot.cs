/*
 * Pod list printed by "kubectl get pods --all-namespaces -o json". The spec volumes use the
 * Kubernetes data model's Volume, the type the pod domain model holds.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Volume = GartaTro.AssetType.Kubernetes.DataModel.JsonSourceModels.Pods.Volume;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods
{
    public class KubernetesPodsRoot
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
        [JsonProperty("containers", NullValueHandling = NullValueHandling.Ignore)]
        public List<Container>? Containers { get; set; }

        [JsonProperty("dnsPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public string? DnsPolicy { get; set; }

        [JsonProperty("hostname", NullValueHandling = NullValueHandling.Ignore)]
        public string? Hostname { get; set; }

        [JsonProperty("nodeName", NullValueHandling = NullValueHandling.Ignore)]
        public string? NodeName { get; set; }

        [JsonProperty("priority", NullValueHandling = NullValueHandling.Ignore)]
        public int? Priority { get; set; }

        [JsonProperty("priorityClassName", NullValueHandling = NullValueHandling.Ignore)]
        public string? PriorityClassName { get; set; }

        [JsonProperty("restartPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public string? RestartPolicy { get; set; }

        [JsonProperty("schedulerName", NullValueHandling = NullValueHandling.Ignore)]
        public string? SchedulerName { get; set; }

        [JsonProperty("volumes", NullValueHandling = NullValueHandling.Ignore)]
        public List<Volume>? Volumes { get; set; }
    }

    public class Status
    {
        [JsonProperty("conditions", NullValueHandling = NullValueHandling.Ignore)]
        public List<Condition>? Conditions { get; set; }

        [JsonProperty("hostIP", NullValueHandling = NullValueHandling.Ignore)]
        public string? HostIP { get; set; }

        [JsonProperty("phase", NullValueHandling = NullValueHandling.Ignore)]
        public string? Phase { get; set; }

        [JsonProperty("podIP", NullValueHandling = NullValueHandling.Ignore)]
        public string? PodIP { get; set; }

        [JsonProperty("qosClass", NullValueHandling = NullValueHandling.Ignore)]
        public string? QosClass { get; set; }

        [JsonProperty("startTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? StartTime { get; set; }
    }

    public class Container
    {
        [JsonProperty("image", NullValueHandling = NullValueHandling.Ignore)]
        public string? Image { get; set; }

        [JsonProperty("imagePullPolicy", NullValueHandling = NullValueHandling.Ignore)]
        public string? ImagePullPolicy { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty("resources", NullValueHandling = NullValueHandling.Ignore)]
        public Resources? Resources { get; set; }
    }

    public class Resources
    {
        [JsonProperty("limits", NullValueHandling = NullValueHandling.Ignore)]
        public ResourceValues? Limits { get; set; }

        [JsonProperty("requests", NullValueHandling = NullValueHandling.Ignore)]
        public ResourceValues? Requests { get; set; }
    }

    public class ResourceValues
    {
        [JsonProperty("cpu", NullValueHandling = NullValueHandling.Ignore)]
        public string? Cpu { get; set; }

        [JsonProperty("memory", NullValueHandling = NullValueHandling.Ignore)]
        public string? Memory { get; set; }
    }
}
