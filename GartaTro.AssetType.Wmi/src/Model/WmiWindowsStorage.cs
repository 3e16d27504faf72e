/*
 * Describes one disk as reported by Windows storage queries: its identity, location, size and
 * layout, plus boolean flags for boot, system, clustering, offline and read-only state.
 */
namespace GartaTro.AssetType.Wmi.DataModel
{
    public class WmiWindowsStorage
    {
        /// <summary>
        /// AllocatedSize, LargestFreeExtent, Size and Signature are longs, so values past int's
        /// 2,147,483,647, such as a size of 500,000,000,000, fit without overflow.
        /// </summary>
        public long AllocatedSize { get; set; }
        public bool BootFromDisk { get; set; }
        /// <summary>
        /// BusType, HealthStatus, PartitionStyle, ProvisioningType and the other int fields hold
        /// raw codes, and nothing here maps them to names.
        /// </summary>
        public int BusType { get; set; }
        public string FirmwareVersion { get; set; }
        public string FriendlyName { get; set; }
        public string Guid { get; set; }
        public int HealthStatus { get; set; }
        public bool IsBoot { get; set; }
        public bool IsClustered { get; set; }
        public bool IsHighlyAvailable { get; set; }
        public bool IsOffline { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsScaleOut { get; set; }
        public bool IsSystem { get; set; }
        public long LargestFreeExtent { get; set; }
        public string Location { get; set; }
        public int LogicalSectorSize { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public int Number { get; set; }
        public int NumberOfPartitions { get; set; }
        public string ObjectId { get; set; }
        public int OfflineReason { get; set; }
        /// <summary>
        /// Typed as object, so it accepts any assigned value shape, a single code or an array;
        /// callers must check its runtime type before use.
        /// </summary>
        public object OperationalStatus { get; set; }
        public int PartitionStyle { get; set; }
        public string Path { get; set; }
        public int PhysicalSectorSize { get; set; }
        public int ProvisioningType { get; set; }
        public string SerialNumber { get; set; }
        public long Size { get; set; }
        public string UniqueId { get; set; }
        public int UniqueIdFormat { get; set; }
        public long Signature { get; set; }
    }
}
