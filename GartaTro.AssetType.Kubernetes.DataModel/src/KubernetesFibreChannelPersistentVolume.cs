/*
 * Adds Fibre Channel settings to the persistent-volume fields. Lun, TargetWWNs and WWIDS are
 * single strings, so several names or ids have to share one value.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesFibreChannelPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public string ReadOnly { get; set; }
        public string Lun { get; set; }
        public string TargetWWNs { get; set; }
        public string WWIDS { get; set; }
    }
}
