/*
 * Describes a network adapter by index, name, speed, physical flag and IP addresses.
 * ConfiguredIpAddresses stays null until a list is assigned.
 */
using System.Collections.Generic;

namespace GartaTro.SyvoVel.BusinessObjects
{
  public class NetworkAdapter
  {
    public int Index { get; set; }
    public string Name { get; set; }
    public string ConfigurationDescription { get; set; }
    public ulong Speed { get; set; }
    public bool IsPhysical { get; set; }
    public List<string> ConfiguredIpAddresses { get; set; }
	}
}
