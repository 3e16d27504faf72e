/*
 * Adds iSCSI target, initiator and interface fields to the persistent-volume fields. Lun and
 * ReadOnly are strings rather than a number and a bool.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesIscsiDiskPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public string InitiatorName { get; set; }
        public string Iqn { get; set; }
        public string IscsiInterface { get; set; }
        public string Lun { get; set; }
        public string ReadOnly { get; set; }
    }
}
