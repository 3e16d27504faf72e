/*
 * Two string constants name the gather modes: configuration only, or configuration plus
 * performance.
 */
namespace GartaTro.AssetType.Pure.Config
{
    public static class PureGatherType
    {
        public const string Config = "config";
        public const string Performance = "configAndPerformance";
    }
}
