/*
 * Result record for one probed address. The defaults of -1, Unknown and null mean a value was
 * never filled in. Outside the assembly, only Vendor and the MAC string can be set.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace GartaTro.AssetType.DiscoveryNetworkSweep.Models
{
	public class DiscoverData
	{
		public IPAddress IpAddress { get; internal set; }
		public IPStatus IpStatus { get; internal set; } = IPStatus.Unknown;
		public int Ttl { get; internal set; } = -1;
		public long PingTime { get; internal set; } = -1;
		public string Hostname { get; internal set; } = null;
		public string IpStatusMessage { get; internal set; } = null;
		public string AssetType { get; internal set; } = null;
		public string Vendor { get; set; } = null;
		public string MACAddressString { get; set; } = null;
	}
}
