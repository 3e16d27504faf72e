namespace GartaTro.AssetType.SqlServer.WmiHelper.Models.Performance
{
    /// <summary>
    /// Hit ratio percent = Buffercachehitratio / Buffercachehitratio_Base * 100, e.g. 950 / 1000 *
    /// 100 = 95. Skip the division when the base is zero or null. A null counter means it was not
    /// returned, which is not the same as zero.
    /// </summary>
    public class BufferManager : WMIInstance
    {
        /// <summary>
        /// Number of seconds a page will stay in the buffer pool without references in Page Life Expectancy (PLE).
        /// </summary>
        [Attributes.NameProperty("Pagelifeexpectancy")]
        public ulong? PageLifeExpectancy { get; set; }

        /// <summary>
        /// Value representing the percentage of pages found in the buffer cache without having to read disk.
        /// Compute as a division of Buffer cache hit ratio by Buffer cache hit ratio base and multiply by 100.
        /// </summary>
        [Attributes.NameProperty("Buffercachehitratio")]
        public ulong? BufferCacheHitRatio { get; set; }

        /// <summary>
        /// Used to compute the Buffer Cache Hit Ratio along with the Buffer Cache Hit Ratio counter.
        /// </summary>
        [Attributes.NameProperty("Buffercachehitratio_Base")]
        public ulong? BufferCacheHitRatioBase { get; set; }

        /// <summary>
        /// Number of buffers written per second by the buffer manager's lazy writer.
        /// Lazy writer is a system process that flushes out batches of dirty, aged buffers (buffers that contain changes that must be written back to disk before the buffer can be reused for a different page) and makes them available to user processes.
        /// The lazy writer eliminates the need to perform frequent checkpoints in order to create available buffers.
        /// </summary>
        [Attributes.NameProperty("LazywritesPersec")]
        public ulong? LazywritesPersec { get; set; }
    }
}
