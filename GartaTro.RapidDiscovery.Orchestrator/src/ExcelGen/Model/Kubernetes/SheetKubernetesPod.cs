/*
 * Defines one row of the "K8 Pods" worksheet per pod: identity, placement, networking, scheduling
 * settings, timestamps and readiness conditions. Pod Name, Node Name, Host Name and Cluster use
 * the same headers as the container and node sheets, so a pod's row can be matched to its node and
 * its containers by those values.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes
{
    [Sheet("K8 Pods", false, true)]
    public class SheetKubernetesPod
    {
        [Column(DataType = DataType.String, Name = "Pod Name")]
        public string PodName { get; set; }

        [Column(DataType = DataType.String, Name = "UID")]
        public string UID { get; set; }

        [Column(DataType = DataType.String, Name = "Name Space")]
        public string NameSpace { get; set; }

        [Column(DataType = DataType.String, Name = "Node Name")]
        public string NodeName { get; set; }

        [Column(DataType = DataType.String, Name = "Host Name")]
        public string HostName { get; set; }

        [Column(DataType = DataType.String, Name = "Cluster")]
        public string Cluster { get; set; }

        [Column(DataType = DataType.String, Name = "Phase")]
        public string Phase { get; set; }

        [Column(DataType = DataType.String, Name = "Host IP")]
        public string HostIp { get; set; }

        [Column(DataType = DataType.String, Name = "Pod IP")]
        public string PodIp { get; set; }

        [Column(DataType = DataType.String, Name = "QOS Class")]
        public string QosClass { get; set; }

        [Column(DataType = DataType.String, Name = "DNS Policy")]
        public string DnsPolicy { get; set; }

        [Column(DataType = DataType.String, Name = "Restart Policy")]
        public string RestartPolicy { get; set; }

        [Column(DataType = DataType.String, Name = "Scheduler Name")]
        public string SchedulerName { get; set; }

        /// <summary>
        /// Whole-number priority in a numeric column with the four-decimal format, so 1000 shows as
        /// 1000.0000.
        /// </summary>
        [Column(Name = "Priority", DataType = DataType.Number, CellStyle = DefaultStyleIndex.FourDecimal)]
        public int Priority { get; set; }

        [Column(DataType = DataType.String, Name = "Priority Class Name")]
        public string PriorityClassName { get; set; }

        /// <summary>
        /// Both timestamps are nullable and go out through text columns; either may be left null
        /// when unknown.
        /// </summary>
        [Column(DataType = DataType.String, Name = "Creation Time Stamp")]
        public DateTime? CreationTimeStamp { get; set; }

        [Column(DataType = DataType.String, Name = "Start Time")]
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// Four pod condition flags as booleans in text columns; each is set on its own, so one can
        /// be true while another is false.
        /// </summary>
        [Column(DataType = DataType.String, Name = "Initialized")]
        public bool IsInitialized { get; set; }

        [Column(DataType = DataType.String, Name = "Ready")]
        public bool IsReady { get; set; }

        [Column(DataType = DataType.String, Name = "Containers Ready")]
        public bool AreContainersReady { get; set; }

        [Column(DataType = DataType.String, Name = "Pod Scheduled")]
        public bool IsPodScheduled { get; set; }
    }
}
