/*
 * Settings for a network sweep: the address range as text, named protocol ports, DNS servers, and
 * flags for hostname lookup and invalid entries.
 */
using System.Collections.Generic;
using System.Net;

namespace GartaTro.AssetType.DiscoveryNetworkSweep.Common
{
	public class DiscoveryNetworkSweepOptions
	{
		public string Range { get; set; }
		public KeyValuePair<string, ushort>[] Protocols { get; set; }
		public bool IncludeInvalidHosts { get; set; }
		public bool DoHostnameLookup { get; set; }
		public bool IncludeInvalidTargets { get; set; }
		public IPAddress[] DnsServers { get; set; }
	}
}
