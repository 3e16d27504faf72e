/*
 * Pairs an IP address with a MAC address and a multicast flag. It also gives two derived forms:
 * the address as an IPv4 integer and the MAC as a string without hyphens.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace GartaTro.AssetType.DiscoveryNetworkSweep.Models
{
	public class ArpInfo
	{
		public ArpInfo(IPAddress ipAddress, PhysicalAddress macAddress, Boolean isMulticast)
		{
			this.IPAddress = ipAddress;
			this.MACAddress = macAddress;
			this.IsMulticast = isMulticast;
		}

		public IPAddress IPAddress { get; set; }
		public PhysicalAddress MACAddress { get; set; }
		public Boolean IsMulticast { get; set; }

		/// <summary>
		/// IPv6 and other address families give 0 and never reach the IPv4 converter.
		/// </summary>
		public Int32 IpAddressInt32 => (this.IPAddress.AddressFamily != AddressFamily.InterNetwork) ? 0 : IPv4Address.ToInt32(this.IPAddress);
		public String MacAddressString => (this.MACAddress.ToString().Replace("-", "").Replace("-", ""));
	}
}
