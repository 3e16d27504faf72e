/*
 * Defines two immutable row models for Windows clusters: one naming the cluster a host belongs to,
 * and one describing a cluster partition seen from a host. Both override Equals and GetHashCode
 * over every property, so duplicate rows from repeated collections of the same server compare
 * equal. Only the cluster type also implements IEqualityComparer for itself, forwarding both
 * comparer methods to the overrides; the partition type relies on the overrides alone.
 */
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    /// <summary>
    /// Serving as its own comparer means any instance, even one made with the parameterless
    /// constructor, can be passed where an IEqualityComparer of this type is expected.
    /// </summary>
    public class DetailDeviceWindowsCluster : IEqualityComparer<DetailDeviceWindowsCluster>
    {
        public string HostName { get;  }
        public string OperatingSystemName { get;  }
        public string ClusterFullyQualifiedDomainName { get;  }
        public string ClusterName { get;  }
        /// <summary>
        /// Leaves all four strings null; with get-only properties nothing but a constructor can set
        /// them.
        /// </summary>
        public DetailDeviceWindowsCluster() { }

        public DetailDeviceWindowsCluster(string hostName, string operatingSystemName, string clusterFullyQualifiedDomainName, string clusterName)
        {
            HostName = hostName;
            OperatingSystemName = operatingSystemName;
            ClusterFullyQualifiedDomainName = clusterFullyQualifiedDomainName;
            ClusterName = clusterName;
        }

        // help to deal with multiple versions of the same server have non unique rows
        public override bool Equals(object obj)
        {
            // The as cast gives null for a null argument or a different type, so those inputs
            // return false instead of throwing.
            DetailDeviceWindowsCluster secondObj = obj as DetailDeviceWindowsCluster;
            if (secondObj == null)
                return false;
            // The four strings compare ordinally and case-sensitively, so a cluster name differing
            // only in case makes a separate row.
            return HostName == secondObj.HostName &&
                   OperatingSystemName == secondObj.OperatingSystemName &&
                   ClusterFullyQualifiedDomainName == secondObj.ClusterFullyQualifiedDomainName &&
                   ClusterName == secondObj.ClusterName;

        }

        /// <summary>
        /// Forwards to x.Equals, so a null x throws while a null y returns false.
        /// </summary>
        public bool Equals(DetailDeviceWindowsCluster x, DetailDeviceWindowsCluster y)
        {
            return x.Equals(y);
        }

        public override int GetHashCode()
        {
            // Multiplies and adds each property's hash in turn over the same four properties
            // Equals checks, so equal rows always share a hash; a null string adds 0.
            int hashCode = 1624029640;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystemName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ClusterFullyQualifiedDomainName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ClusterName);
            return hashCode;
        }

        /// <summary>
        /// Forwards to the instance override, so a null obj throws.
        /// </summary>
        public int GetHashCode(DetailDeviceWindowsCluster obj)
        {
            return obj.GetHashCode();
        }
    }

    /// <summary>
    /// This type does not implement IEqualityComparer, so only its overrides carry its equality.
    /// </summary>
    public class DetailDeviceWindowsClusterPartitions
    {
        public string HostName { get;  }
        public string OperatingSystemName { get;  }
        public string FileSystem { get;  }
        public string Path { get;  }
        public string VolumeLabel { get; }
        /// <summary>
        /// The serial number is numeric here, whereas the sheet model for cluster partitions holds
        /// it as a string.
        /// </summary>
        public long SerialNumber { get; }
        public long TotalSize { get;  }
        public long FreeSpace { get;  }

        public DetailDeviceWindowsClusterPartitions() { }
            
        public DetailDeviceWindowsClusterPartitions(string hostName, string operatingSystemName, string fileSystem, string path, string volumeLabel, long serialNumber, long totalSize, long freeSpace)
        {
            HostName = hostName;
            OperatingSystemName = operatingSystemName;
            FileSystem = fileSystem;
            Path = path;
            VolumeLabel = volumeLabel;
            SerialNumber = serialNumber;
            TotalSize = totalSize;
            FreeSpace = freeSpace;
        }

        // help to deal with multiple versions of the same server have non unique rows
        public override bool Equals(object obj)
        {
            DetailDeviceWindowsClusterPartitions secondObj = obj as DetailDeviceWindowsClusterPartitions;
            if (secondObj == null)
                return false;
            // All eight properties must match, including free space, so the same partition read at
            // two moments with different free space yields two rows.
            return HostName == secondObj.HostName &&
                   OperatingSystemName == secondObj.OperatingSystemName &&
                   FileSystem == secondObj.FileSystem &&
                   Path == secondObj.Path &&
                   VolumeLabel == secondObj.VolumeLabel &&
                   SerialNumber == secondObj.SerialNumber &&
                   TotalSize == secondObj.TotalSize &&
                   FreeSpace == secondObj.FreeSpace;

        }
        public override int GetHashCode()
        {
            // Covers the same eight properties as Equals, keeping equal partitions on one hash.
            int hashCode = 999599350;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystemName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FileSystem);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Path);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(VolumeLabel);
            hashCode = hashCode * -1521134295 + SerialNumber.GetHashCode();
            hashCode = hashCode * -1521134295 + TotalSize.GetHashCode();
            hashCode = hashCode * -1521134295 + FreeSpace.GetHashCode();
            return hashCode;
        }
    }
}
