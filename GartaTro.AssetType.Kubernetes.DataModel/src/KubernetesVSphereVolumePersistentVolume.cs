/*
 * Adds the vSphere volume path and file-system type, named FilesystemType here rather than the
 * FsType used by several other volume types.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesVSphereVolumePersistentVolume : KubernetesPersistentVolume
    {
        public string FilesystemType { get; set; }
        public string VolumePath { get; set; }

    }
}
