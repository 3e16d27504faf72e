/*
 * Points a disk entry at its managed disk by Id.
 */
namespace GartaTro.Azure.Common.Models
{
    public class ManagedDisk
    {
        public string Id { get; set; }
    }
}
