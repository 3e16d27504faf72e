/*
 * Describes one partition; its parent disk index and logical disk id are plain values, not links
 * to objects.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
  public class DiskPartition
  {
    public string PartitionId { get; set; }
    public int ParentDiskIndex { get; set; }
    public int PartitionIndex { get; set; }
    public string LogicalDiskId { get; set; }
  }
}
