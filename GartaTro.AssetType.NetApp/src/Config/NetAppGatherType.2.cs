/*
 * Two string constants naming the gather modes.
 */
namespace GartaTro.AssetType.NetApp.Config
{
    public static class NetAppGatherType
    {
        public const string Config = "config";
        public const string Performance = "configAndPerformance";
    }
}
