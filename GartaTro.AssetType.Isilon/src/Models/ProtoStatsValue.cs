/*
 * Maps one object of a node.protostats payload array, which Newtonsoft.Json reads through the JSON
 * property names; fields missing from the object stay null.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.Isilon.Models
{
    internal class ProtoStatsValue
    {
        [JsonProperty("class_name")]
        public string ClassName { get; set; }

        [JsonProperty("in_max")]
        public long? InMax { get; set; }

        [JsonProperty("in_min")]
        public long? InMin { get; set; }

        [JsonProperty("in_rate")]
        public double? InRate { get; set; }

        /// <summary>
        /// When present, this adds to the total and, for a known class_name, to that class counter;
        /// without it the entry adds no operations.
        /// </summary>
        [JsonProperty("op_count")]
        public long? OpCount { get; set; }

        [JsonProperty("op_id")]
        public long? OpId { get; set; }

        [JsonProperty("op_name")]
        public string OpName { get; set; }

        [JsonProperty("op_rate")]
        public double? OpRate { get; set; }

        [JsonProperty("out_max")]
        public long? OutMax { get; set; }

        [JsonProperty("out_min")]
        public long? OutMin { get; set; }

        [JsonProperty("out_rate")]
        public double? OutRate { get; set; }

        /// <summary>
        /// Rounded before it is averaged into the latency, so 30.4 counts as 30.
        /// </summary>
        [JsonProperty("time_avg")]
        public double? TimeAvg { get; set; }

        [JsonProperty("time_max")]
        public long? TimeMax { get; set; }

        [JsonProperty("time_min")]
        public long? TimeMin { get; set; }
    }
}
