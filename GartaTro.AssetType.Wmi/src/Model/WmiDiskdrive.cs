namespace GartaTro.AssetType.Wmi.DataModel
{
    /// <summary>
    /// One Win32_DiskDrive record.
    /// </summary>
    public class WmiDiskdrive
    {
        public string DeviceID { get; set; }
        public int Index { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public long Size { get; set; }
        public string SerialNumber { get; set; }
        public bool MediaLoaded { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// One Win32_DiskDrivePhysicalMedia association (object paths of the drive and its medium).
    /// </summary>
    public class WmiDiskDrivePhysicalMedia
    {
        public string Antecedent { get; set; }
        public string Dependent { get; set; }
    }

    /// <summary>
    /// One Win32_LogicalDisk record; sizes in bytes.
    /// </summary>
    public class WmiLogicaldisk
    {
        public string DeviceID { get; set; }
        public long Size { get; set; }
        public long FreeSpace { get; set; }
    }

    /// <summary>
    /// One Win32_LogicalDiskToPartition association: Antecedent is the partition's object path,
    /// Dependent the logical disk's.
    /// </summary>
    public class WmiLogicalDiskToPartition
    {
        public string Antecedent { get; set; }
        public string Dependent { get; set; }
    }
}
