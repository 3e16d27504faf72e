/*
 * Holds the AWS EBS settings of a persistent volume on top of the shared fields it inherits from
 * KubernetesPersistentVolume.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Kubernetes.DataModel.DomainModels
{
    [ExcludeFromCodeCoverage]
    public class KubernetesAwsEbsPersistentVolume : KubernetesPersistentVolume
    {
        public string FsType { get; set; }
        public int Partition { get; set; }  
        public string Region { get; set; }
        public string Volume { get; set; }
        public string VolumeId { get; set; }       
        /// <summary>
        /// VolumeMode and VolumeSource here hide the base properties of the same names. A value set
        /// through a KubernetesPersistentVolume reference is therefore a separate value from the
        /// one read here.
        /// </summary>
        public string VolumeMode { get; set; }
        public string VolumeSource { get; set; }
        public string ZonesArray { get; set; }
        public string ZonesList { get; set; }
        public string ReadOnly { get; set; }
    }
}
