/*
 * Describes one disk by serial number, name and capacity in bytes.
 */
namespace GartaTro.SyvoVel.DomainObjects
{
    public class Disk
    {
        /// <summary>
        /// Copies the three values into a new Disk; a null toCopy throws on the first access.
        /// </summary>
        public Disk(Disk toCopy)
        {
            SerialNumber = toCopy.SerialNumber;
            Name = toCopy.Name;
            CapacityBytes = toCopy.CapacityBytes;
        }

        //To keep Json.Net serialization happy
        public Disk()
        {
        }

        public string SerialNumber { get; set; }
        public string Name { get; set; }
        public long CapacityBytes { get; set; }
    }
}
