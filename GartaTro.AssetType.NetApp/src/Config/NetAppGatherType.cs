/*
 * String constants naming the two gather modes: configuration only, or configuration plus
 * performance.
 */
namespace GartaTro.AssetType.NetApp.Config
{
    public static class NetAppGatherType
    {
        public const string Config = "config";
        public const string Performance = "configAndPerformance";
    }
}
