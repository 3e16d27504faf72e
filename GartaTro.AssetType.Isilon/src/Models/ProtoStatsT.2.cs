/*
 * Holds the accumulator struct that IsilonPerf keeps per protocol and per node, plus the
 * JSON-bound shapes of the incoming stats. ProtoStatsT is a value type, so every read from a
 * dictionary is a copy that must be stored back after changes.
 */
namespace GartaTro.AssetType.Isilon.Models
{
    using System;
    using Newtonsoft.Json;

    // ReSharper disable once InconsistentNaming
    public struct ProtoStatsT
    {
        public long NodeId;
        public long Latency;
        public long ConnectedClients;
        public long ActiveClients;
        public string ProtoName;
        public string ProtoClass;
        public long OperationsTotal;
        public long OperationsDelete;
        public long OperationsNamespaceRead;
        public long OperationsWrite;
        public long OperationsCreate;
        public long OperationsOther;
        public long OperationsStateChange;
        public long OperationsSessionState;
        public long OldestCacheAge;
        public long NewestCacheAge;

        /// <summary>
        /// Operation counters begin at -1, meaning never reported, so output leaves them null;
        /// latency, client counts and cache ages start at 0. The class comes from the name prefix:
        /// nfs3 gives nfs, smb2 gives smb, and anything else gives an empty string. The name must
        /// not be null.
        /// </summary>
        public ProtoStatsT(string name)
        {
            ProtoName = name;
            NodeId = 0;
            Latency = 0;
            OperationsTotal = -1;
            OperationsDelete = -1;
            OperationsNamespaceRead = -1;
            OperationsWrite = -1;
            OperationsCreate = -1;
            OperationsOther = -1;
            OperationsStateChange = -1;
            OperationsSessionState = -1;
            ConnectedClients = 0;
            ActiveClients = 0;
            OldestCacheAge = 0;
            NewestCacheAge = 0;
            ProtoClass = "";
            if (name.StartsWith("nfs"))
                ProtoClass = "nfs";
            if (name.StartsWith("smb"))
                ProtoClass = "smb";
        }
    }

    /// <summary>
    /// One element of a node.protostats payload array; IsilonPerf reads only ClassName, OpCount and
    /// TimeAvg.
    /// </summary>
    internal class ProtoStatsValue
    {
        [JsonProperty("class_name")] public string ClassName { get; set; }

        [JsonProperty("in_max")] public long? InMax { get; set; }

        [JsonProperty("in_min")] public long? InMin { get; set; }

        [JsonProperty("in_rate")] public double? InRate { get; set; }
        [JsonProperty("op_count")] public long? OpCount { get; set; }
        [JsonProperty("op_id")] public long? OpId { get; set; }
        [JsonProperty("op_name")] public string OpName { get; set; }
        [JsonProperty("op_rate")] public double? OpRate { get; set; }

        [JsonProperty("out_max")] public long? OutMax { get; set; }

        [JsonProperty("out_min")] public long? OutMin { get; set; }

        [JsonProperty("out_rate")] public double? OutRate { get; set; }

        [JsonProperty("time_avg")] public double? TimeAvg { get; set; }

        [JsonProperty("time_max")] public long? TimeMax { get; set; }

        [JsonProperty("time_min")] public long? TimeMin { get; set; }
    }

    public class StatsInfo
    {
        public Stat[] Stats { get; set; }
    }

    /// <summary>
    /// One counter sample. Time is in Unix seconds and DevId names the node. Value stays an object
    /// because, depending on the key, it may be a number, text or a JSON array.
    /// </summary>
    public class Stat
    {
        [JsonProperty("devid")]
        public int DevId { get; set; }

        [JsonProperty("error")]
        public object Error { get; set; }

        [JsonProperty("error_code")]
        public object ErrorCode { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("time")]
        public double Time { get; set; }

        [JsonProperty("value")]
        public object Value { get; set; }
    }
}
