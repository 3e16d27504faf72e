/*
 * Holds the received and sent byte counters for one named interface, with the frequency and
 * timestamp values stored alongside them.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
  public class NetworkInterfacePerformance
  {
    public string Name { get; set; }
    public long BytesReceivedPerSec { get; set; }
    public long BytesSentPerSec { get; set; }
    public long FrequencyPerfTime { get; set; }
    public long TimestampPerfTime { get; set; }
  }
}
