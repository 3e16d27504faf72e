/*
 * String constants naming the two gather modes: configuration alone, or configuration with
 * performance.
 */
namespace GartaTro.AssetType.Isilon.Config
{
    public static class IsilonGatherType
    {
        public const string Config = "config";
        public const string Performance = "configAndPerformance";
    }
}
