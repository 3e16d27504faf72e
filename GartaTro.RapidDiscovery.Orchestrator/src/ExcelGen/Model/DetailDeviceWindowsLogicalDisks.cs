/*
 * Represents one logical disk on a Windows host as a record that can't change after construction:
 * its name, device id, and size, free and used byte counts. It is also its own IEqualityComparer,
 * whose members forward to the Equals and GetHashCode overrides. Both cover all seven fields, so
 * either route gives the same verdict.
 */
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceWindowsLogicalDisks : IEqualityComparer<DetailDeviceWindowsLogicalDisks>
    {
        public string HostName { get; }
        public string OperatingSystem { get; }
        public string LogicalDiskName { get; }
        public string DeviceId { get; }
        public long SizeBytes { get; }
        public long FreeBytes { get; }
        public long UsedBytes { get; }

        public DetailDeviceWindowsLogicalDisks()
        {

        }

        /// <summary>
        /// The size, free and used counts are stored as given; nothing derives UsedBytes from the
        /// other two or checks that free plus used equals size.
        /// </summary>
        public DetailDeviceWindowsLogicalDisks(string hostName, string operatingSystem, string logicalDiskName, string deviceId, long sizeBytes, long freeBytes, long usedBytes)
        {
            HostName = hostName;
            OperatingSystem = operatingSystem;
            LogicalDiskName = logicalDiskName;
            DeviceId = deviceId;
            SizeBytes = sizeBytes;
            FreeBytes = freeBytes;
            UsedBytes = usedBytes;
        }

        /// <summary>
        /// Free and used bytes take part, so two readings of the same drive taken at different
        /// moments are unequal once anything has been written.
        /// </summary>
        public override bool Equals(object obj)
        {
            var disk = obj as DetailDeviceWindowsLogicalDisks;
            return disk != null &&
                   HostName == disk.HostName &&
                   OperatingSystem == disk.OperatingSystem &&
                   LogicalDiskName == disk.LogicalDiskName &&
                   DeviceId == disk.DeviceId &&
                   SizeBytes == disk.SizeBytes &&
                   FreeBytes == disk.FreeBytes &&
                   UsedBytes == disk.UsedBytes;
        }
        public bool Equals(DetailDeviceWindowsLogicalDisks x, DetailDeviceWindowsLogicalDisks y)
        {
            return x.Equals(y);
        }
        public override int GetHashCode()
        {
            // Any change to which fields Equals compares needs the same change here, or equal
            // disks may land in different hash buckets.
            var hashCode = 854006120;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystem);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(LogicalDiskName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(DeviceId);
            hashCode = hashCode * -1521134295 + SizeBytes.GetHashCode();
            hashCode = hashCode * -1521134295 + FreeBytes.GetHashCode();
            hashCode = hashCode * -1521134295 + UsedBytes.GetHashCode();
            return hashCode;
        }

        public int GetHashCode(DetailDeviceWindowsLogicalDisks obj)
        {
            return obj.GetHashCode();
        }
    }
}
