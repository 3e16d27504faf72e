/*
 * Flat record of one persistent volume claim, with each property filled from the source field
 * named beside it. Cluster, PodName and NodeName come from no field of the claim itself.
 */
namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
    public class KubernetesPersistentVolumeClaims
    {
        public string? PersistentVolumeClaimName { get; set; }    //metadata.name
        public string? Uid { get; set; }                          //metadata.uid
        public string? Cluster { get; set; }                      //none      

        public string? PodName { get; set; }                      //none       
        public string? NodeName { get; set; }                     //none
        public string? NameSpace { get; set; }                    //metadata.nameSpace

        public string? AccessMode { get; set; }                   //spec.accessMode
        public string? Phase { get; set; }                        //status.phase
        /// <summary>
        /// Unlike the text fields, capacity is a double holding a byte count, so it reads 0 when
        /// never set rather than null.
        /// </summary>
        public double CapacityBytes { get; set; }                 //status.capacity.storage converted ot Get bytes

        public string? VolumeMode { get; set; }                   //status.volumeMode
        public string? VolumeName { get; set; }                   //spec.volumeName
        public string? StorageClassName { get; set; }             //spec.storageClassName (CSI driver)
    }
}
