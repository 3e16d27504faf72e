/*
 * Holds a processor-time counter together with its frequency and timestamp values.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
  public class ProcessorPerformance
  {
    public long PercentProcessorTime { get; set; }
    public long FrequencyPerfTime { get; set; }
    public long TimestampPerfTime { get; set; }
  }
}
