/*
 * Maps one pod's placement, scheduling settings, status flags and timestamps together with the
 * containers and volumes it holds.
 */
using GartaTro.AssetType.Kubernetes.DataModel.JsonSourceModels.Pods;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{

    /// <summary>
    /// Data Model for mapping the Json data from Container and Pod Status
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class KubernetesPodAndContainers
    {  
        public string PodName { get; set; }
        public string UID { get; set; }
        public string NameSpace { get; set; }
        public string NodeName { get; set; } 
        public string HostName { get; set; }
        public string Cluster { get; set; }
        public string Phase { get; set; }
        public string HostIp { get; set; }
        public string PodIp { get; set; }
        public string QosClass { get; set; }
        public string DnsPolicy { get; set; }
        public string RestartPolicy { get; set; }
        public string SchedulerName { get; set; }
        /// <summary>
        /// Priority is an int that defaults to 0 when not set, the same value as a pod with
        /// priority zero.
        /// </summary>
        public int Priority { get; set; }
        public string PriorityClassName { get; set; }
        public DateTime? CreationTimeStamp { get; set; }
        public DateTime? StartTime { get; set; }
        public bool IsInitialized { get; set; }
        public bool IsReady { get; set; }
        public bool AreContainersReady { get; set; }
        public bool IsPodScheduled { get; set; }
        /// <summary>
        /// Volumes uses the raw Volume type from the pod source models, not KubernetesVolume, so
        /// capacity figures are not part of these entries.
        /// </summary>
        public List<Volume> Volumes { get; set; }
        /// <summary>
        /// Neither list is created here, so both stay null until assigned. Readers must handle
        /// null, unlike the inventory lists, which start empty.
        /// </summary>
        public List<KubernetesContainer> Containers { get; set; }

    }
}
