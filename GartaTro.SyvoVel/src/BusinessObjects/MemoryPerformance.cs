/*
 * Holds a page-input counter together with its frequency and timestamp values, all typed long.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
  public class MemoryPerformance
  {
    public long PagesInputPerSec { get; set; }
    public long FrequencyPerfTime { get; set; }
    public long TimestampPerfTime { get; set; }
  }
}
