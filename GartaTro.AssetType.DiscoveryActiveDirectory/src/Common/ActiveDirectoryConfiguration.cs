/*
 * Holds the settings for one Active Directory source: directory path, credentials, DNS servers,
 * host and operating system filtering, and whether to list OUs on connect.
 */
using System.Net;
using System.Security;

namespace GartaTro.AssetType.DiscoveryActiveDirectory.Common
{
	public class ActiveDirectoryConfiguration
	{
		public string AdPath { get; set; }
		public string Username { get; set; }
		public SecureString Password { get; set; }
		public bool ExcludeUnreachableHosts { get; set; }
		public IPAddress[] DnsServers { get; set; }
		/// <summary>
		/// Starts as Default, which sets only the Server and Linux bits.
		/// </summary>
		public ActiveDirectoryOsFilter OperatingSystemFilter { get; set; } = ActiveDirectoryOsFilter.Default;
		public bool GetOrganizationalUnitsOnConnect { get; set; } = true;
	}
}
