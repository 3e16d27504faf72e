/*
 * Collection config for Prism Central's v4 API; the adaptor builds it for ProviderType.PrismCentral.
 * The v4 collectors read only the stack-trace flag and the page-count values, which ClientFactoryV4
 * pages with as $page and $limit; their endpoints and stats windows are fixed in the collectors
 * themselves.
 */
using System.Collections.Generic;
using GartaTro.Collector.Nutanix.Configurations;

namespace GartaTro.AssetType.Nutanix
{
    public class NutanixCollectionConfigV4 : INutanixCollectionConfig
    {
        public Config CollectionConfig { get; private set; }

        public NutanixCollectionConfigV4(INutanixConfig collectorConfig)
        {
            CollectionConfig = new Config
            {
                IsStackTraceEnabled = true,
                PageCountPaginationValues = new Dictionary<string, string>
                {
                    { "$page", "0" },
                    { "$limit", "25" }
                }
            };
        }
    }
}
