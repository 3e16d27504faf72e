/*
 * Settings for the optional collection of performance data.
 */
namespace GartaTro.AssetType.ThreePar.Config
{
    public class ThreeParPerformanceOptions
    {
        /// <summary>
        /// Unsigned, so it cannot be negative, and it is 0 unless set.
        /// </summary>
        public uint PerformanceDurationDays {get; set;}
    }
}
