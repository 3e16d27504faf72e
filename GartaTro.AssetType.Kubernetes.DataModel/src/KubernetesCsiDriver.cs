/*
 * Describes one CSI driver in a cluster, with its attach, file-system-group and capacity settings.
 * It stands alone and does not inherit the persistent-volume fields.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesCsiDriver
    {
        public string CsiDriverName { get; set; }
        public string Uid { get; set; }
        public string Cluster { get; set; }
        public bool AttachRequired { get; set; }
        public string FSGroupPolicy { get; set; }
        public string VolumeLifecycleModes { get; set; }
        public bool StorageCapacity { get; set; }
        /// <summary>
        /// Sizes are doubles, which hold whole numbers exactly up to 2^53, so 1 TiB =
        /// 1,099,511,627,776 bytes is stored without rounding.
        /// </summary>
        public double CapacityBytes { get; set; }
        public double MaxVolumeSizeBytes { get; set; }
        public string StorageClassName { get; set; }
    }
}
