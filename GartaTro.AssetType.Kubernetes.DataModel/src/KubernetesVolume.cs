/*
 * Records one volume seen on a pod and node, with its type and its total, available and used
 * capacity in bytes.
 */
using GartaTro.AssetType.Kubernetes.DataModel.JsonSourceModels.Pods;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesVolume
    {
        public string VolumeName { get; set; } 
        public string PodName { get; set; } 
        public string NodeName { get; set; } 
        public string Cluster { get; set; }
        public string VolumeType { get; set; }
        /// <summary>
        /// The three capacities are set independently, so used plus available need not equal total.
        /// </summary>
        public double TotalCapacityBytes { get; set; } 
        public double AvailableCapacityBytes { get; set; }
        public double UsedCapacityBytes { get; set; }
    }
}
