/*
 * Pairs a process id with one long value, using the same id type as Process.ProcessId.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
  public class ProcessWorkingSetPrivate
  {
    public long ProcessId { get; set; }
    public long WorkingSetPrivate { get; set; }
  }
}
