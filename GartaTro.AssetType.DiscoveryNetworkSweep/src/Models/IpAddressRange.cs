/*
 * Turns address text into the list of addresses it covers. Accepted forms are one IPv4 address,
 * one full eight-group IPv6 address, a dash range, or a block given by a CIDR length or a dotted
 * mask. TryParse picks the form and turns any exception, or a null list from a helper, into false.
 * The helpers work on IPv4Address integers and pass the bounds to FillRange, which lists every
 * value from low to high inclusive.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace GartaTro.AssetType.DiscoveryNetworkSweep.Models
{
	public class IpAddressRange
	{
		private const string Ipv4AddressRegex = @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$";
		/// <summary>
		/// Only the uncompressed eight-group form matches, so text like ::1 is not taken as a
		/// single address.
		/// </summary>
		private const string Ipv6AddressRegex = @"^([0-9a-fA-F]{1,4}:){7,7}[0-9a-fA-F]{1,4}$";

		public static bool TryParse(string ipAddressToParse, out List<IPAddress> result)
		{
			if( String.IsNullOrWhiteSpace( ipAddressToParse ) )
			{
				result = null;
				return false;
			}

			String trimmedIpAddress = ipAddressToParse.Trim();

			try
			{
				if( Regex.IsMatch( trimmedIpAddress, Ipv4AddressRegex, RegexOptions.None, TimeSpan.FromSeconds( 5 ) )
					|| Regex.IsMatch( trimmedIpAddress, Ipv6AddressRegex, RegexOptions.None, TimeSpan.FromSeconds( 5 ) )
					)
				{
					// Single IP Address check
					IPAddress address = IPAddress.Parse( trimmedIpAddress );
					result = new List<IPAddress> { address };
				}
				else if( trimmedIpAddress.Contains( "-" ) )
				{
					// Range check
					result = ParseRangeWithSubRanges( trimmedIpAddress );
				}
				else if( trimmedIpAddress.Contains( "/" ) )
				{
					// Range check
					result = ParseRangeWithCidr( trimmedIpAddress );
				}
				else
				{
					result =null;
				}
			}
			catch( Exception )
			{
				result = null;
			}

			return result != null;
		}

		public static List<IPAddress> ParseRangeWithSubRanges( String range )
		{
			String[] rangeParts = range.Split( '-' );

			for( Int32 index = 0; index < rangeParts.Length; index++ )
				rangeParts[index] = rangeParts[index].Trim();

			// Exactly two parts are needed; text with more dashes returns null.
			if( rangeParts.Length == 2 && IPAddress.TryParse( rangeParts[0], out IPAddress lowIP ) )
			{
				IPAddress highIP;

				if( Regex.IsMatch( rangeParts[1], Ipv4AddressRegex, RegexOptions.None, TimeSpan.FromSeconds( 5 ) ) )
				{
					// HighAddress specified in long format
					highIP = IPAddress.Parse( rangeParts[1] );
				}
				else
				{
					// HighAddress specified in short format
					UInt32 mask = IPv4Address.ToUInt32( lowIP );
					UInt32 highPart = Convert.ToUInt32( rangeParts[1] );

					// A value above 255 would spill into the third octet, so it is rejected.
					// Non-numeric text throws from Convert, and TryParse catches that.
					if( highPart > 0xFF )
						return null;

					UInt32 maskBits = 0xFFFFFF00;
					highIP = IPv4Address.FromUInt32( ( mask & maskBits ) | highPart );
				}

				return FillRange( lowIP, highIP );
			}

			return null;
		}

		public static List<IPAddress> ParseRangeWithCidr( String range )
		{
			String[] rangeParts = range.Split( '/' );

			for( Int32 index = 0; index < rangeParts.Length; index++ )
				rangeParts[index] = rangeParts[index].Trim();

			if( !IPAddress.TryParse( rangeParts[0], out IPAddress ipAddress ) )
				return null;

			Regex ipv4Regex = new Regex( Ipv4AddressRegex, RegexOptions.None, TimeSpan.FromSeconds( 5 ) );
			UInt32 mask;

			if( ipv4Regex.IsMatch( rangeParts[1] ) )
			{
				// Subnet mask specified as IP-Format
				mask = IPv4Address.ToUInt32( IPAddress.Parse( rangeParts[1] ) );
			}
			else
			{
				// Subnet mask specified as CIDR
				Byte cidrBits = Byte.Parse( rangeParts[1] );

				if( cidrBits > 32 )
					return null;

				mask = 0xFFFFFFFF;
				// Zero is handled separately because C# masks a 32-bit shift count to five bits,
				// so shifting by 32 would leave all ones.
				mask = cidrBits == 0 ? 0u : mask << ( 32 - cidrBits );
			}
			IPAddress first = IPv4Address.FromUInt32( IPv4Address.ToUInt32( ipAddress ) & mask );
			IPAddress last = IPv4Address.FromUInt32( IPv4Address.ToUInt32( ipAddress ) | ( mask ^ 0xFFFFFFFF ) );

			return FillRange( first, last );
		}

		public static List<IPAddress> FillRange( IPAddress begin, IPAddress end )
		{
			UInt32 startValue = IPv4Address.ToUInt32( begin );
			UInt32 endValue = IPv4Address.ToUInt32( end );

			// Reversed bounds give null, which TryParse reports as false.
			if( startValue > endValue )
				return null;

			List<IPAddress> result = new List<IPAddress>();
			UInt32 pos = IPv4Address.ToUInt32( begin );
			
			do
			{
				IPAddress address = IPv4Address.FromUInt32( pos );
				result.Add( address );

				if( pos >= endValue )
					break;

				pos++;
			}
			while( true );

			return result;
		}
	}
}
