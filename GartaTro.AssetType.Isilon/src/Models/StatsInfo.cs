/*
 * Carries one batch of counter samples as read from JSON, each with a device id, key, sample time
 * and value.
 */
using System;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Isilon.Models
{
    public class StatsInfo
    {
        public Stat[] Stats { get; set; }
    }

    public class Stat
    {
        [JsonProperty("devid")]
        public Int32 DevId { get; set; }

        [JsonProperty("error")]
        public object Error { get; set; }

        [JsonProperty("error_code")]
        public object ErrorCode { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("time")]
        public double Time { get; set; }

        /// <summary>
        /// IsilonPerf reads this as number text or, for protostats keys, casts it to a JSON array.
        /// </summary>
        [JsonProperty("value")]
        public object Value { get; set; }
    }
}
