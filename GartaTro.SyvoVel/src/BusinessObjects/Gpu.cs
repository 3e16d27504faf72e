/*
 * Describes a graphics adapter by description, vendor, model and memory size in bytes.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
  public class Gpu
  {
    public string Description { get; set; }
    public string Vendor { get; set; }
    public string Model { get; set; }
    public long MemoryBytes { get; set; }
  }
}
