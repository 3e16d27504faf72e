/*
 * Resolves the configured default region name into an AWS SDK RegionEndpoint, rejecting a null
 * Config before the lookup.
 */
using Amazon;
using GartaTro.Cloud.Aws.Collector.Utilities;

namespace GartaTro.Cloud.Aws.Collector
{
    internal static class ConfigExtensions
    {
        public static RegionEndpoint GetSdkDefaultRegion(this Config config)
        {
            Guard.ArgumentIsNotNull(config, nameof(config));

            return RegionEndpoint.GetBySystemName(config.DefaultRegion);
        }
    }
}
