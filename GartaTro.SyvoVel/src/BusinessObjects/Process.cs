/*
 * Describes one process by id, path and name, together with its resource counters.
 * CpuUsagePercentage is an int; every other counter is a long.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
  public class Process
  {
    public long ProcessId { get; set; }
    public string ExecutablePath { get; set; }
    public string Name { get; set; }
    public long KernelModeTime { get; set; }
    public long UserModeTime { get; set; }
    public int CpuUsagePercentage { get; set; }
    public long DiskReadBytes { get; set; }
    public long DiskWriteBytes { get; set; }
    public long PageFaults { get; set; }
    public long MemoryUsedBytes { get; set; }
  }
}
