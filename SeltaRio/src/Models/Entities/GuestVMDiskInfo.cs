/*
 * Holds one guest virtual machine disk's path together with its capacity and free space as 64-bit
 * values; it has no behaviour, and nothing here checks that free space stays within capacity.
 */
namespace SeltaRio.Models.Entities
{
  
    public class GuestVMDiskInfo
    {
        /// <summary>
        /// Disk Path Property.
        /// </summary>
        public string DiskPath { get; set; }
            
        /// <summary>
        /// Capacity Property
        /// </summary>
        public long Capacity { get; set; }

        /// <summary>
        /// Freespace Property
        /// </summary>
        public long FreeSpace { get; set; }
    }
}
