/*
 * Used by IpAddressRange and ArpInfo: converts an IPv4 address to
 * and from its 32-bit number in network order, so that 10.0.0.255 + 1 is 10.0.1.0.
 */
using System;
using System.Net;

namespace GartaTro.AssetType.DiscoveryNetworkSweep.Models
{
	public static class IPv4Address
	{
		public static UInt32 ToUInt32( IPAddress address )
		{
			Byte[] bytes = address.GetAddressBytes();
			return ( (UInt32)bytes[0] << 24 ) | ( (UInt32)bytes[1] << 16 ) | ( (UInt32)bytes[2] << 8 ) | bytes[3];
		}

		public static Int32 ToInt32( IPAddress address )
		{
			return unchecked( (Int32)ToUInt32( address ) );
		}

		public static IPAddress FromUInt32( UInt32 value )
		{
			return new IPAddress( new[] { (Byte)( value >> 24 ), (Byte)( value >> 16 ), (Byte)( value >> 8 ), (Byte)value } );
		}
	}
}
