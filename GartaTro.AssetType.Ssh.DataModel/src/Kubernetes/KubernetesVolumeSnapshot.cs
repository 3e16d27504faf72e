/*
 * Flat record of one volume snapshot, filled from the resource fields named beside each property;
 * Cluster has no such field. Restore size is a double byte count and readiness is a bool, whereas
 * the snapshot JSON model holds restore size as text. Both therefore read 0 or false when unset.
 */
using System;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
        public class KubernetesVolumeSnapshot
        {
            public string? VolumeSnapshotName { get; set; }             //metadata.name
            public string? Uid { get; set; }                            //meta.uid
            public string? Cluster { get; set; }                        //none
            public string? NameSpace { get; set; }                      //meta.namespace

            public string? VolumeSnapshotSource { get; set; }           //spec.source.persistentVolumeClaimName
            public string? ClassName { get; set; }                      //spec.volumeSnapshotClassName
            public string? BoundVolumeSnapshotContentName { get; set; } //status.boundVolumeSnapshotContentName
            public double RestoreSizeBytes { get; set; }                //status.restoreSize
            public bool ReadyToUse { get; set; }                        //status.readyToUse
            /// <summary>
            /// Nullable, so an unknown creation time stays null instead of becoming
            /// DateTime.MinValue.
            /// </summary>
            public DateTime? CreationTimestamp { get; set; }            //metadata.creationTimestamp
    }
}
