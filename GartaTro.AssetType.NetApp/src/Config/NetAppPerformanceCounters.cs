/*
 * Groups the read, write and other values of one protocol. Each value is linked to the matching
 * value of the previous sample so its rates can be computed, and a null previous gives values that
 * always report 0.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppPerformanceCounters
    {
        [JsonProperty("R")]
        public NetAppPerformanceCounterValues Reads { get; set; }

        [JsonProperty("W")]
        public NetAppPerformanceCounterValues Writes { get; set; }

        [JsonProperty("O")]
        public NetAppPerformanceCounterValues Other { get; set; }

        public NetAppPerformanceCounters(NetAppPerformanceCounters previous, ulong elapsedTime)
        {
            Reads = new NetAppPerformanceCounterValues(previous?.Reads, elapsedTime);
            Writes = new NetAppPerformanceCounterValues(previous?.Writes, elapsedTime);
            Other = new NetAppPerformanceCounterValues(previous?.Other, elapsedTime);
        }
    }
}
