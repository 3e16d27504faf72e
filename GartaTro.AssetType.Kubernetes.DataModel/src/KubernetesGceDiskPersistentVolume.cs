/*
 * Adds GCE persistent-disk fields to the shared persistent-volume fields. Partition is text here,
 * unlike the int Partition on the AWS EBS type.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesGceDiskPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public string Partition { get; set; }
        public string PdName { get; set; }
        public string ReadOnly { get; set; }
    }
}
