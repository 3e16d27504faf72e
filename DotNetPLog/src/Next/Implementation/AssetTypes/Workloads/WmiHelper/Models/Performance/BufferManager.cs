/*
 * Holds SQL Server buffer manager counters as nullable unsigned 64-bit values: page life
 * expectancy, buffer cache hit ratio, and lazy writes per second.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models.Performance
{
    public class BufferManager : WMIInstance
    {
        [NameProperty("Pagelifeexpectancy")]
        public ulong? PageLifeExpectancy { get; set; }
        [NameProperty("Buffercachehitratio")]
        public ulong? BufferCacheHitRatio { get; set; }
        /// <summary>
        /// The hit ratio's base counter is kept separately, alongside the ratio value above.
        /// </summary>
        [NameProperty("Buffercachehitratio_Base")]
        public ulong? BufferCacheHitRatioBase { get; set; }
        [NameProperty("LazywritesPersec")]
        public ulong? LazywritesPersec { get; set; }
    }
}
