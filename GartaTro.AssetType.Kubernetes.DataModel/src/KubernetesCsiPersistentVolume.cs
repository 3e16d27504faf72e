/*
 * Adds CSI protocol, array and volume-group fields to the shared persistent-volume fields.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesCsiPersistentVolume : KubernetesPersistentVolume
    {
        /// <summary>
        /// CsiDriver is its own property, distinct from the inherited Driver, so the two can hold
        /// different values.
        /// </summary>
        public string CsiDriver { get; set; }
        public string FilesystemType { get; set; }
        public string Protocol { get; set; }
        public string ArrayId { get; set; }
        public string VolumeGroup { get; set; }
    }
}
