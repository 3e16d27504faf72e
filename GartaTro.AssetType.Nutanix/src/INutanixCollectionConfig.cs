/*
 * Exposes the SDK collection Config that is built for a Nutanix collection.
 */
using GartaTro.Collector.Nutanix.Configurations;
using GartaTro.Collector.Nutanix.GatherConfigurations.Tokens;

namespace GartaTro.AssetType.Nutanix
{
    internal interface INutanixCollectionConfig
    {
        Config CollectionConfig { get; }
    }
}
