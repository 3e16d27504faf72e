/*
 * Holds one read, write or other counter set as raw running totals and turns them into rates
 * against the previous sample. The previous sample and the elapsed time are passed in at
 * construction, and only the derived rates are serialized.
 */
using Newtonsoft.Json;
using System;

namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppPerformanceCounterValues
    {
        readonly NetAppPerformanceCounterValues _previous;
        readonly ulong _elapsed;
        #region Transmitable Properties

        [JsonProperty("k")]
        public ulong Data
        {
            get
            {
                // For example, a data delta of 2,048,000 over an elapsed 10 gives 204,800, then
                // 200 after the /1024. A missing previous sample, zero elapsed or a total that did
                // not grow all give 0.
                return _previous != null && _elapsed > UInt64.MinValue && AbsoluteData > _previous.AbsoluteData
                    ? ((AbsoluteData - _previous.AbsoluteData) / _elapsed) / 1024
                    : UInt64.MinValue;
            }
        }

        [JsonProperty("i")]
        public ulong Ops
        {
            get
            {
                return _previous != null && _elapsed > UInt64.MinValue && AbsoluteOps > _previous.AbsoluteOps
                    ? (AbsoluteOps - _previous.AbsoluteOps) / _elapsed
                    : UInt64.MinValue;
            }
        }

        [JsonProperty("l")]
        public ulong Latency
        {
            get
            {
                // Latency is per operation, not per unit of time: a latency delta of 5,000 over
                // 100 new ops gives 50, and no new ops gives 0.
                return _previous != null && AbsoluteOps > _previous.AbsoluteOps && AbsoluteLatency > _previous.AbsoluteLatency
                    ? (AbsoluteLatency - _previous.AbsoluteLatency) /
                    (AbsoluteOps - _previous.AbsoluteOps)
                    : UInt64.MinValue;
            }
        }

        #endregion
        #region Internal only tracking properties
        [JsonIgnore]
        public ulong AbsoluteData { get; set; }
        [JsonIgnore]
        public ulong AbsoluteOps { get; set; }
        [JsonIgnore]
        public ulong AbsoluteLatency { get; set; }
        #endregion

        public NetAppPerformanceCounterValues(NetAppPerformanceCounterValues previous, ulong elapsedTime)
        {
            _previous = previous;
            _elapsed = elapsedTime;
        }
    }
}
