/*
 * Records one file system volume reported for a Windows cluster host: its path, label, serial
 * number, total size and free space. An instance can't change after construction and compares by
 * value across all eight fields. GetHashCode folds the same fields, so equal records land in the
 * same hash bucket. Unlike the cluster type, it does not implement IEqualityComparer, so
 * collections reach these overrides through the default comparer.
 */
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceWindowsClusterPartitions
    {
        public string HostName { get; }

        public string OperatingSystemName { get; }

        public string FileSystem { get; }

        public string Path { get; }

        public string VolumeLabel { get; }

        public long SerialNumber { get; }

        public long TotalSize { get; }

        public long FreeSpace { get; }

        public DetailDeviceWindowsClusterPartitions()
        { 
        }

        /// <summary>
        /// Sizes are stored as given; nothing here checks that FreeSpace is no greater than
        /// TotalSize or that either value is non-negative.
        /// </summary>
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

        /// <summary>
        /// Every field takes part, so a change in FreeSpace alone makes two snapshots of the same
        /// volume unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var src = obj as DetailDeviceWindowsClusterPartitions;
            return src != null &&
                   HostName == src.HostName &&
                   OperatingSystemName == src.OperatingSystemName &&
                   FileSystem == src.FileSystem &&
                   Path == src.Path &&
                   VolumeLabel == src.VolumeLabel &&
                   SerialNumber == src.SerialNumber &&
                   TotalSize == src.TotalSize &&
                   FreeSpace == src.FreeSpace;
        }

        /// <summary>
        /// Mirrors Equals field for field; adding a property to one method but not the other breaks
        /// hash-based lookups.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 999599350;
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
