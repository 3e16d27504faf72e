/*
 * Holds the path of one guest VM disk together with its capacity and free space.
 */
namespace SeltaRio.Models.Entities
{
    public class GuestVMDiskInfo
    {
        public string DiskPath { get; set; }
        public long Capacity { get; set; }
        public long FreeSpace { get; set; }
    }
}
