/*
 * String constants that name the kind of collection to run.
 */
using GartaTro.Collector.Common;

namespace GartaTro.AssetType.ThreePar.Config
{
    public static class ThreeParGatherType
    {
        public const string Config = "config";
        /// <summary>
        /// This value asks for both configuration and performance data.
        /// </summary>
        public const string Performance = "configAndPerformance";
    }
}
