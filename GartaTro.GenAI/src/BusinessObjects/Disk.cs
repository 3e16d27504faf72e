/*
 * One disk reported by discovery: its name and its capacity in bytes.
 */
namespace GartaTro.GenAI.BusinessObjects
{
    public class Disk
    {
        public string  Name { get; set; }
        public long    CapacityBytes { get; set; }
    }
}
