/*
 * Adds the Azure File share name and read-only setting, kept as text, to the inherited
 * persistent-volume fields.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    public class KubernetesAzureFilePersistentVolume : KubernetesPersistentVolume
    {
        public string? ShareName { get; set; }                    //spec.azureFile.shareName
        public string? ReadOnly { get; set; }                     //spec.azureFile.readOnly
    }
}
