/*
 * Adds FlexVolume file-system type, driver and a text read-only flag to the shared
 * persistent-volume fields.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesFlexVolumePersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        /// <summary>
        /// Driver hides the inherited Driver, so a KubernetesPersistentVolume reference reads the
        /// other one.
        /// </summary>
        public string Driver { get; set; }
        public string ReadOnly { get; set; }
    }
}
