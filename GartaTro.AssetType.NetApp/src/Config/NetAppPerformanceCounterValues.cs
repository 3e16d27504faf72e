/*
 * Turns two cumulative counter samples into per-interval values. Each instance links to the
 * previous sample and the elapsed time between them. The raw totals are set after construction,
 * and the serialized properties are computed on every read.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppPerformanceCounterValues
    {
        private readonly NetAppPerformanceCounterValues _previous;
        private readonly ulong _elapsed;

        [JsonProperty("k")]
        public ulong Data
        {
            get
            {
                // The total must have grown, so a first sample, a counter reset or an unchanged
                // total reports 0 and never wraps the ulong subtraction.
                if (_previous != null && _elapsed > 0 && AbsoluteData > _previous.AbsoluteData)
                {
                    // Example: a total 10,485,760 higher over 10 elapsed units gives 1,048,576,
                    // then 1,024 after the final division. Integer division truncates at each
                    // step.
                    return (AbsoluteData - _previous.AbsoluteData) / _elapsed / 1024;
                }

                return 0;
            }
        }

        [JsonProperty("i")]
        public ulong Ops
        {
            get
            {
                if (_previous != null && _elapsed > 0 && AbsoluteOps > _previous.AbsoluteOps)
                {
                    return (AbsoluteOps - _previous.AbsoluteOps) / _elapsed;
                }

                return 0;
            }
        }

        [JsonProperty("l")]
        public ulong Latency
        {
            get
            {
                if (_previous != null && AbsoluteOps > _previous.AbsoluteOps && AbsoluteLatency > _previous.AbsoluteLatency)
                {
                    // Average latency per new operation, for example 5,000 more latency units over
                    // 50 new ops gives 100. Elapsed time is not used, so no elapsed check is made.
                    return (AbsoluteLatency - _previous.AbsoluteLatency) / (AbsoluteOps - _previous.AbsoluteOps);
                }

                return 0;
            }
        }

        [JsonIgnore]
        public ulong AbsoluteData { get; set; }

        [JsonIgnore]
        public ulong AbsoluteOps { get; set; }

        [JsonIgnore]
        public ulong AbsoluteLatency { get; set; }

        public NetAppPerformanceCounterValues(NetAppPerformanceCounterValues previous, ulong elapsedTime)
        {
            _previous = previous;
            _elapsed = elapsedTime;
        }
    }
}
