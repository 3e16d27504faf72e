/*
 * Flag set of operating system categories; members combine with bitwise OR.
 */
using System;

namespace GartaTro.AssetType.DiscoveryActiveDirectory.Common
{
	[Flags]
	public enum ActiveDirectoryOsFilter
	{
		None = 0,
		Windows = 1 << 0,
		Server = 1 << 1,
		Linux = 1 << 2,
		Other = 1 << 3,
		All = Windows | Server | Linux | Other,
		/// <summary>
		/// Server | Linux, which is 2 | 4 = 6.
		/// </summary>
		Default = Server | Linux
	}
}
