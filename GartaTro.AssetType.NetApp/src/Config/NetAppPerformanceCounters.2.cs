/*
 * Groups the read, write and other counter values for one protocol, each linked to the matching
 * values of the previous sample so their rates can be derived.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppPerformanceCounters
    {
        # region Transmitable Properties
        [JsonProperty("R")]
        public NetAppPerformanceCounterValues Reads { get; set; }

        [JsonProperty("W")]
        public NetAppPerformanceCounterValues Writes { get; set; }

        [JsonProperty("O")]
        public NetAppPerformanceCounterValues Other { get; set; }
        #endregion
        
        /// <summary>
        /// A null previous gives three values with no history, whose rates all read 0.
        /// </summary>
        public NetAppPerformanceCounters(NetAppPerformanceCounters previous, ulong elapsedTime)
        {
            Reads = new NetAppPerformanceCounterValues(previous?.Reads, elapsedTime);
            Writes = new NetAppPerformanceCounterValues(previous?.Writes, elapsedTime);
            Other = new NetAppPerformanceCounterValues(previous?.Other, elapsedTime);
        }
    }
}
