/*
 * Disk entry in StorageProfile, used for both the OS disk and the data disks.
 */
namespace GartaTro.Azure.Common.Models
{
    public class DataDisk
    {
        public string Name { get; set; }
        public int? DiskSizeGB { get; set; }
        public ManagedDisk ManagedDisk { get; set; }
    }
}
