namespace GartaTro.AssetType.Pure.Config
{
    /// <summary>
    /// Options of the configAndPerformance gather.
    /// </summary>
    public class PurePerformanceOptions
    {
        /// <summary>
        /// History to collect: "1h", "3h", "24h" or "7d".
        /// </summary>
        public string PerformanceDuration { get; set; }
    }
}
