namespace GartaTro.AssetType.Wmi.DataModel
{
    /// <summary>
    /// Failover cluster data of a cluster node, as the adaptor assembles it from root\MSCluster.
    /// </summary>
    public class WmiClusterInformation
    {
        public string ClusterName { get; set; }
        public string ClusterFullyQualifiedDomainName { get; set; }
        public string NodeFullyQualifiedDomainName { get; set; }
        public string[] ClusterNodes { get; set; }
        public WmiClusterDisk[] ClusterDisk { get; set; }
        public WmiClusterDiskPartition[] ClusterDiskPartition { get; set; }
        public WmiClusterSharedVolume[] ClusterSharedVolume { get; set; }
        public WmiClusterAssociation[] ClusterDiskToDiskPartition { get; set; }
        public WmiClusterAssociation[] ClusterSharedVolumeToPartition { get; set; }
    }

    /// <summary>
    /// One MSCluster_Disk record; Size in bytes.
    /// </summary>
    public class WmiClusterDisk
    {
        public string Id { get; set; }
        public long Size { get; set; }
        public string Manufacturer { get; set; }
    }

    /// <summary>
    /// One MSCluster_DiskPartition record; FreeSpace in MiB.
    /// </summary>
    public class WmiClusterDiskPartition
    {
        public string Path { get; set; }
        public long FreeSpace { get; set; }
    }

    /// <summary>
    /// One MSCluster_ClusterSharedVolume record.
    /// </summary>
    public class WmiClusterSharedVolume
    {
        public string Name { get; set; }
        public string VolumeName { get; set; }
    }

    /// <summary>
    /// One MSCluster association record (object paths of the group and of its part).
    /// </summary>
    public class WmiClusterAssociation
    {
        public string GroupComponent { get; set; }
        public string PartComponent { get; set; }
    }
}
