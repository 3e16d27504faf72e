/*
 * Hardware figures for a VM, all nullable; the size fields are in megabytes, and memory is held as
 * long?.
 */
namespace GartaTro.Azure.Common.Models
{
    public class HardwareProfile
    {
        public string VmSize { get; set; }
        public int? NumberOfCores { get; set; }
        public long? MemoryInMB { get; set; }
        public int? OsDiskSizeInMB { get; set; }
        public int? ResourceDiskSizeInMB { get; set; }
        public int? MaxDataDiskCount { get; set; }
    }
}
