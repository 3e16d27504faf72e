/*
 * Describes a logical disk by id, name, size and free space.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
  public class LogicalDisk
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public long Size { get; set; }
    public long FreeSpace { get; set; }
  }
}
