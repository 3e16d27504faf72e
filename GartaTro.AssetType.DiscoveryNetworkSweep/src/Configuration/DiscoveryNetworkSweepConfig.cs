/*
 * Configuration object for this asset type that carries only a name.
 */
namespace GartaTro.AssetType.DiscoveryNetworkSweep.Configuration
{
	public class DiscoveryNetworkSweepConfig
	{
		public string Name { get; set; }
	}
}
