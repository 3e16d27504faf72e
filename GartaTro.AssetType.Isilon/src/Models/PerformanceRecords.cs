/*
 * Defines the performance record shapes and their JSON form, using one- or two-letter property
 * names to keep output short. PerformanceRecord carries cluster-wide averages and one P entry per
 * protocol, and PerformanceRecords serializes a list of records.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.Isilon.Models
{
    using System.Collections.Generic;

    internal class PerformanceRecords
    {
        public List<PerformanceRecord> R { get; set; }

        /// <summary>
        /// Null values are dropped, so P counters that IsilonPerf.OutputPerf left unset, and a
        /// missing class, are omitted rather than written as null. The output is indented.
        /// </summary>
        public string ToJson()
        {
            var output = JsonConvert.SerializeObject(R, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
            return output;
        }
    }

    public class PerformanceRecord
    {
        [JsonProperty("t")] public string Timestamp { get; set; }
        [JsonProperty("i")] public int ThroughputRead { get; set; }
        [JsonProperty("o")] public int ThroughputWrite { get; set; }
        [JsonProperty("c")] public int ConnectedClients { get; set; }
        [JsonProperty("a")] public int ActiveClients { get; set; }
        [JsonProperty("ei")] public float ErrorsInRate { get; set; }
        [JsonProperty("eo")] public float ErrorsOutRate { get; set; }
        [JsonProperty("p")] public List<P> Protocols { get; set; }
    }

    /// <summary>
    /// Some letters, such as c, i and o, mean different fields here than they do in
    /// PerformanceRecord.
    /// </summary>
    public class P
    {
        [JsonProperty("c")] public string Class { get; set; }
        [JsonProperty("i")] public string Id { get; set; }
        [JsonProperty("l")] public ulong Latency { get; set; }
        [JsonProperty("o")] public long? OperationsTotal { get; set; }
        [JsonProperty("r")] public long? OperationsNamespaceRead { get; set; }
        [JsonProperty("w")] public long? OperationsWrite { get; set; }
        [JsonProperty("x")] public long? OperationsOther { get; set; }
        [JsonProperty("a")] public long? OperationsCreate { get; set; }
        [JsonProperty("s")] public long? OperationsSessionState { get; set; }
        [JsonProperty("d")] public long? OperationsDelete { get; set; }
        [JsonProperty("t")] public long? OperationsStateChange { get; set; }
    }
}
