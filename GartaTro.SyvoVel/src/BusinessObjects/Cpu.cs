/*
 * Describes a processor by its text description, core count and clock speed in megahertz.
 */
namespace GartaTro.SyvoVel.BusinessObjects
{
  public class Cpu
  {
    public string Description { get; set; }
    public int CoresCount { get; set; }
    public double ClockSpeedMhz { get; set; }
  }
}
