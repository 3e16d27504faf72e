using System.Collections.Generic;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Isilon.Models
{
    /// <summary>
    /// Null properties are left out, so optional counters only appear when they were reported.
    /// </summary>
    internal class PerformanceRecords
    {
        public List<PerformanceRecord> Records { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(Records, Formatting.Indented, new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore});
        }
    }

    /// <summary>
    /// Short JSON names keep the records compact; renaming any of them changes the output format.
    /// </summary>
    public class PerformanceRecord
    {
        /// <summary>
        /// Captured time
        /// </summary>
        [JsonProperty("t")]
        public string Timestamp { get; set; }

        /// <summary>
        /// Throughput Read (B/Sec)
        /// </summary>
        [JsonProperty("i")]
        public int ThroughputRead { get; set; }

        /// <summary>
        /// Throughput Write (B/Sec)
        /// </summary>
        [JsonProperty("o")]
        public int ThroughputWrite { get; set; }

        /// <summary>
        /// Connected Clients
        /// </summary>
        [JsonProperty("c")]
        public int ConnectedClients { get; set; }

        /// <summary>
        /// Active Clients
        /// </summary>
        [JsonProperty("a")]
        public int ActiveClients { get; set; }

        /// <summary>
        /// Errors in Rate (network errors for incoming traffic)
        /// </summary>
        [JsonProperty("ei")]
        public float ErrorsInRate { get; set; }

        /// <summary>
        /// Errors out Rate (network errors for outgoing traffic)
        /// </summary>
        [JsonProperty("eo")]
        public float ErrorsOutRate { get; set; }

        /// <summary>
        /// Protocols
        /// </summary>
        [JsonProperty("p")]
        public List<ProtocolRecord> Protocols { get; set; }
    }

    /// <summary>
    /// The short names reuse letters from PerformanceRecord but apply only inside "p" entries.
    /// </summary>
    public class ProtocolRecord
    {
        /// <summary>
        /// Protocol (nfs|smb)
        /// </summary>
        [JsonProperty("c")]
        public string Class { get; set; }

        /// <summary>
        /// Protocol id
        /// </summary>
        [JsonProperty("i")]
        public string Id { get; set; }

        /// <summary>
        /// Latency
        /// </summary>
        [JsonProperty("l")]
        public ulong Latency { get; set; }

        /// <summary>
        /// Operations
        /// </summary>
        [JsonProperty("o")]
        public long? OperationsTotal { get; set; }

        /// <summary>
        /// Operations namespace read
        /// </summary>
        [JsonProperty("r")]
        public long? OperationsNamespaceRead { get; set; }

        /// <summary>
        /// Operations write
        /// </summary>
        [JsonProperty("w")]
        public long? OperationsWrite { get; set; }
             
        /// <summary>
        /// Operations other
        /// </summary>
        [JsonProperty("x")]
        public long? OperationsOther { get; set; }

        /// <summary>
        /// Operations create
        /// </summary>
        [JsonProperty("a")]
        public long? OperationsCreate { get; set; }

        /// <summary>
        /// Operations session state
        /// </summary>
        [JsonProperty("s")]
        public long? OperationsSessionState { get; set; }

        /// <summary>
        /// Operations delete
        /// </summary>
        [JsonProperty("d")]
        public long? OperationsDelete { get; set; }

        /// <summary>
        /// Operations state change
        /// </summary>
        [JsonProperty("t")]
        public long? OperationsStateChange { get; set; }
    }
}
