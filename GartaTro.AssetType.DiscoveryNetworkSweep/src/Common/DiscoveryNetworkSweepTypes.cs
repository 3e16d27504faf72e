/*
 * Constant names for the gather kind and query kind; both hold the same string.
 */
namespace GartaTro.AssetType.DiscoveryNetworkSweep.Common
{
	public static class DiscoveryNetworkSweepGatherType
	{
		public const string Config = "inventory";
	}

	public static class DiscoveryNetworkSweepQueryType
	{
		public const string Config = "inventory";
	}
}
