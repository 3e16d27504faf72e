/*
 * Adds a persistent volume's ScaleIO settings to the inherited persistent-volume fields:
 * filesystem type, gateway, protection domain, storage mode, pool, system and volume name.
 */
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
    public class KubernetesScaleIOPersistentVolume : KubernetesPersistentVolume
    {
        public string? FsType { get; set; }                   //spec.scaleIO.fsType
        public string? Gateway { get; set; }                  //spec.scaleIO.gateway
        public string? ProtectionDomain { get; set; }         //spec.scaleIO.protectionDomain
        public string? StorageMode { get; set; }              //spec.scaleIO.storageMode
        public string? StoragePool { get; set; }              //spec.scaleIO.storagePool
        public string? System { get; set; }                   //spec.scaleIO.system
        public string? VolumeName { get; set; }               //spec.scaleIO.volumeName
        /// <summary>
        /// The read-only setting is kept as the text from the spec, so callers compare strings
        /// instead of testing a boolean.
        /// </summary>
        public string? ReadOnly { get; set; }                 //spec.scaleIO.readOnly

    }
}
