using GartaTro.AssetType.Kubernetes.DataModel.JsonSourceModels.Pods;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesContainer
    {
        /// <summary>
        /// The container name
        /// status.containerStatuses[].name
        /// </summary>
        public string ContainerName { get; set; }
        /// <summary>
        /// The pod that this container belongs to
        /// </summary>
        public string PodName { get; set; }
        /// <summary>
        /// The node that the pod, that this container belongs to, is running on
        /// </summary>
        public string NodeName { get; set; }
        /// <summary>
        /// Since there is no hostname, we still need to store the name of the machine from which the events came from
        /// </summary>
        public string HostName { get; set; }
        /// <summary>
        /// Holds the owning cluster so that containers from several clusters can share one list.
        /// </summary>
        public string Cluster { get; set; }
        /// <summary>
        /// The container image
        /// status.containerStatuses[].image
        /// </summary>
        public string Image { get; set; }
        public string ImagePullPolicy { get; set; }
        /// <summary>
        /// Whole number only, so a fractional limit cannot be held here, unlike CpuRequests, which
        /// is kept as text.
        /// </summary>
        public int CpuLimit { get; set; }
        public string CpuRequests { get; set; }
        /// <summary>
        /// Held as double bytes so that very large sizes fit without overflow.
        /// </summary>
        public double MemoryLimitBytes { get; set; }
        public double MemoryRequestsBytes { get; set; }
    }
}
