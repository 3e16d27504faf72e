using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    /// <summary>
    /// Persistent volume on an Azure managed disk.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class KubernetesAzureDiskPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }          //spec.azureDisk.fsType
        public string CachingMode { get; set; }     //spec.azureDisk.cachingMode
        public string ReadOnly { get; set; }        //spec.azureDisk.readOnly
        public string DiskName { get; set; }        //spec.azureDisk.diskName
        public string DiskURI { get; set; }         //spec.azureDisk.diskURI
        public string Kind { get; set; }            //spec.azureDisk.kind
    }
}
