/*
 * Holds one cluster node's identity, versions, capacity, addresses and health flags as plain
 * settable properties.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesNode
    {
        public string NodeName { get; set; }
        public string UID { get; set; }
        public string Role { get; set; }
        public string NameSpace { get; set; } 
        public string Cluster { get; set; }
        public string MachineId { get; set; }
        public string Os { get; set; } 
        public string OsImage { get; set; }
        public string SystemUUID { get; set; }
        public string Architecture { get; set; }
        public string KubletVersion { get; set; }
        public string KubeProxyVersion { get; set; }
        public string ContainerRunTimeVersion { get; set; }
        /// <summary>
        /// CPU counts are doubles, so a fractional amount such as half a core can be kept as 0.5.
        /// </summary>
        public double TotalCpu { get; set; }
        public double AllocatableCpu { get; set; }
        /// <summary>
        /// Memory and storage sizes are byte counts held in doubles, which store whole numbers
        /// exactly up to 2^53, so 16 GiB = 17,179,869,184 bytes is kept without rounding.
        /// </summary>
        public double TotalMemoryBytes { get; set; }
        public double AllocatableMemoryBytes { get; set; }
        public double TotalEphemeralStorageBytes { get; set; }
        public double AllocatableEphemeralStorageBytes { get; set; }
        public int NonTerminatedPods { get; set; }
        public string Ipv4Address { get; set; }
        public string InternalIp { get; set; }
        public string ExternalIp { get; set; }
        public string PodCIDRs { get; set; }
        public string ProviderId { get; set; }
        /// <summary>
        /// Nullable, so a missing creation time stays null rather than becoming DateTime.MinValue.
        /// </summary>
        public DateTime? CreationTimeStamp { get; set; }
        public int ImagesNumber { get; set; }
        public double TotalImagesSizeBytes { get; set; }
        public int VolumesAttached { get; set; }
        public int VolumesInUse { get; set; }
        /// <summary>
        /// These bools default to false, so a node whose condition was never set looks the same as
        /// one reported as not ready or not under pressure.
        /// </summary>
        public bool IsNodeReady { get; set; }
        public bool HasDiskPressure { get; set; }
        public bool HasPIDPressure { get; set; }
        public bool HasMemoryPressure { get; set; }
        public bool HasNetworkUnavailable { get; set; }
    }
}
