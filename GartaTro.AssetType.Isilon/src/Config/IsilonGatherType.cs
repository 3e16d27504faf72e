/*
 * Holds the two string keys naming the kinds of gather: configuration alone, or configuration with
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
