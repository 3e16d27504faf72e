/*
 * String constants naming two gather modes: configuration only, or configuration plus performance.
 */
namespace GartaTro.AssetType.Azure.Config
{
    public static class AzureGatherType
    {
        public const string Config = "config";
        public const string Performance = "configAndPerformance";
    }
}
