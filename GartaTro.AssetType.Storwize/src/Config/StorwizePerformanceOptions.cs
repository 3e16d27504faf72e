/*
 * Settings for the performance collection: how often statistics are sampled and for how long.
 */
namespace GartaTro.AssetType.Storwize.Config
{
    public class StorwizePerformanceOptions
    {
        /// <summary>
        /// 0 unless set; the adaptor then samples every 120 seconds.
        /// </summary>
        public uint IntervalInSeconds { get; set; }
        public uint DurationInSeconds { get; set; }
    }
}
