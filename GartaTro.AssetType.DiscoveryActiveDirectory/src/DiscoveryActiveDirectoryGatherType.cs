/*
 * Names the gather-type string used for computer discovery.
 */
namespace GartaTro.AssetType.DiscoveryActiveDirectory
{
	public static class DiscoveryActiveDirectoryGatherType
	{
		public const string DiscoverComputers = "inventory";
	}
}
