/*
 * Folds successive batches of cluster counter samples into running state and turns that state into
 * output records. ProcessPerformanceInfo walks each Stat, widens the collection time window and
 * routes the Stat by key. Cluster network byte and error rates go into running averages. Cache
 * ages and protocol operation payloads go into ProtoStatsT entries keyed by node id and by
 * protocol name, and client counts are summed per node. OutputPerf builds a PerformanceRecord from
 * the cluster averages and protocol entries and can Reset them. GetPerformanceConfiguration builds
 * a per-node summary from node state and the time window, which Reset leaves in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.AssetType.Isilon.Exceptions;
// ReSharper disable PossibleInvalidOperationException

namespace GartaTro.AssetType.Isilon.Models
{
    internal class IsilonPerf
    {
        /// <summary>
        /// Number of non-empty batches since construction or the last Reset. It is incremented
        /// before any averaging in the batch, so the throughput, error and latency updates take the
        /// form (old * (count - 1) + sample) / count.
        /// </summary>
        private long _collectionCount;
        /// <summary>
        /// Unix seconds of the earliest sample time seen, or -1 before any sample.
        /// </summary>
        private long _startCollectionTimestamp = -1;
        /// <summary>
        /// Unix seconds of the latest sample time seen; OutputPerf returns null while this is not
        /// positive.
        /// </summary>
        private long _lastCollectionTimestamp = -1;
        /// <summary>
        /// Running averages of the cluster external network in and out byte rates, kept as long, so
        /// each update truncates by integer division.
        /// </summary>
        private long _throughputRead = -1;
        private long _throughputWrite = -1;
        /// <summary>
        /// Running averages of the cluster network error rates, kept as float, so they are not
        /// truncated.
        /// </summary>
        private float _errorsInRate = 0f;
        private float _errorsOutRate = 0f;
        /// <summary>
        /// Per-node sums of the client values of the latest batch; several keys for one node in one
        /// batch add together.
        /// </summary>
        private readonly Dictionary<long, long> _activeClients = new Dictionary<long, long>();
        private readonly Dictionary<long, long> _connectedClients = new Dictionary<long, long>();

        /// <summary>
        /// Per-node counters keyed by the stat's device id. Reset never clears this map, so the
        /// node summary covers the whole run.
        /// </summary>
        private readonly Dictionary<long, ProtoStatsT> _nodeStats = new Dictionary<long, ProtoStatsT>();
        /// <summary>
        /// Per-protocol counters keyed by the text after the node.protostats. prefix. The key
        /// carries no node id, so the same protocol reported by several nodes adds into one entry.
        /// </summary>
        private readonly Dictionary<string, ProtoStatsT> _protoStats = new Dictionary<string, ProtoStatsT>();
        private readonly ITrace _trace;

        public IsilonPerf(ITrace trace)
        {
            _trace = new ContextLogger(trace,nameof(IsilonPerf));
        }

        /// <summary>
        /// An empty or null batch changes nothing, not even the collection count. Inside the
        /// switch, continue moves on to the next Stat, while break only ends handling of the
        /// current one.
        /// </summary>
        public void ProcessPerformanceInfo(StatsInfo performanceInfo)
        {
            if (performanceInfo?.Stats == null || !performanceInfo.Stats.Any())
                return;

            _collectionCount++;
            // Client counts are summed per batch, so those from earlier batches are dropped.
            _activeClients.Clear();
            _connectedClients.Clear();

            // Break the incoming stats into a set of counters to track each protocol
            // These protocols (if any) are names 'node.protostats.{nfs|smb|...}.
            foreach (var perfElement in performanceInfo.Stats)
            {
                if (perfElement == null || string.IsNullOrEmpty(perfElement.Key))
                    continue;
                // DevId and Time both go through ParseValue, which rounds a fractional time to the
                // nearest second.
                var nodeId = ParseValue(perfElement.DevId);
                var nodeName = $"Node {nodeId}";
                var timestamp = ParseValue(perfElement.Time);

                // Start capturing timestamps as the first stats come in. The start timestamp is 
                // the smallest, and the end timestamp the largest.
                if (timestamp >= 0)
                {
                    // A Stat with a negative time is skipped entirely. Example: times 120, 60 and
                    // 180 leave the start at 60 and the end at 180.
                    _startCollectionTimestamp = _startCollectionTimestamp >= 0 
                        ? Math.Min(timestamp, _startCollectionTimestamp)
                        : timestamp;
                    _lastCollectionTimestamp = Math.Max(timestamp, _lastCollectionTimestamp);
                }
                else
                    continue;

                switch (perfElement.Key)
                {
                    case "cluster.net.ext.bytes.in.rate":
                        // A null or non-integer value such as 12.5 counts as 0 rather than being
                        // skipped, so it still pulls the average down. Example: average 100, count
                        // 4, value 200 gives (300 + 200) / 4 = 125.
                        var readThroughput = ParseValue(long.TryParse(IsValid(perfElement.Value) 
                            ? perfElement.Value.ToString() 
                            : "", out var vt)
                            ? vt : 0);
                        _throughputRead = (_throughputRead * (_collectionCount - 1) + readThroughput) / _collectionCount;
                        break;
                    case "cluster.net.ext.bytes.out.rate":
                        var writeThroughput = ParseValue(long.TryParse(IsValid(perfElement.Value)
                            ? perfElement.Value.ToString()
                            : "", out var vc )
                            ? vc : 0);
                        _throughputWrite = (_throughputWrite * (_collectionCount - 1) + writeThroughput) / _collectionCount;
                        break;
                    // Per node, OldestCacheAge keeps the largest value seen and NewestCacheAge the
                    // smallest positive one; the values 30, 10 and 50 leave 50 and 10.
                    case "node.ifs.cache.oldest_page_age":
                        if (!IsValid(perfElement.Value) || String.IsNullOrWhiteSpace(perfElement.Value.ToString()))
                            continue;
                        var rawValueOld = long.TryParse(perfElement.Value.ToString(), out var oldValue)
                            ? oldValue
                            : 0;
                        var value = ParseValue(rawValueOld);
                        var value2 = value;

                        ProtoStatsT nodeInfo2;

                        // A node entry made here starts with every counter at zero, not at the -1
                        // the protocol constructor uses. It is only stored after the update at the
                        // end of this case.
                        if (!_nodeStats.ContainsKey(nodeId))
                        {
                            nodeInfo2 = new ProtoStatsT
                            {
                                NodeId = nodeId,
                                ProtoName = nodeName,
                            };
                        }
                        else
                            nodeInfo2 = _nodeStats[nodeId];

                        nodeInfo2.OldestCacheAge = Math.Max(nodeInfo2.OldestCacheAge, value2);
                        nodeInfo2.NewestCacheAge = nodeInfo2.NewestCacheAge <= 0 ? value2 : Math.Min(nodeInfo2.NewestCacheAge, value2);
                        // ProtoStatsT is a struct, so the updated copy must be written back or the
                        // change is lost.
                        if (_nodeStats.ContainsKey(nodeId))
                            _nodeStats[nodeId] = nodeInfo2;
                        else
                            _nodeStats.Add(nodeId, nodeInfo2);
                        break;

                    case "cluster.net.ext.errors.in.rate":
                        // A null value skips the Stat here, unlike the throughput cases, where
                        // null counts as 0.
                        if (!IsValid(perfElement.Value))
                            continue;
                        var rawValueIn = float.TryParse(perfElement.Value.ToString(), out var vIn)
                            ? vIn
                            : (float) perfElement.Value;
                        var inErrors = rawValueIn;
                        _errorsInRate = (_errorsInRate * (_collectionCount - 1) + inErrors) / _collectionCount;
                        break;
                    case "cluster.net.ext.errors.out.rate":
                        if (!IsValid(perfElement.Value))
                            continue;
                        var rawValueOut = float.TryParse(perfElement.Value.ToString(), out var vOut)
                            ? vOut
                            : (float) perfElement.Value;
                        var outErrors = rawValueOut;
                        _errorsOutRate = (_errorsOutRate * (_collectionCount - 1) + outErrors) / _collectionCount;
                        break;
                    default:
                        // Parsing the key into protocol name (see above). There are no dots in
                        // <proto_names>, so for lack of a better way this is used. 16 is the length of
                        // the key name. If this is an invalid entry, then the containment check
                        // will fail since no 'proto_name' should be less than one character
                        // ReSharper disable once CanBeReplacedWithTryCastAndCheckForNull
                        if (perfElement.Key.StartsWith("node.protostats."))
                        {
                            // For a key such as node.protostats.nfs3 this yields nfs3, which names
                            // the protocol entry and decides its class in the ProtoStatsT
                            // constructor.
                            var protoName = perfElement.Key.Substring(16);
                            // Both lookups register their entries before the payload is checked. A
                            // protocol or node seen only with an empty payload still appears in
                            // the output.
                            var protoInfo = GetProtocolStats(protoName);
                            var nodeInfo = GetNodeStats(nodeId,nodeName);

                            /* The format of the JSON payload is an array of objects:
                             *  [{
                             *      'class_name': [read|write|create|delete|...],
                             *      'in_min','in_max','in_rate','out_min',...
                             *      'op_count' : (the total number of IOs for this entry),
                             *      'time_avg', 'time_max','time_min',
                             *   }]
                             */
                            ProtoStatsValue[] ops;
                            // Any failure to read the payload, including a value that is not a
                            // JSON array, is logged and rethrown as IsilonConnectorException. This
                            // ends the batch at that point, and the updates already made for
                            // earlier Stats in the batch stay.
                            try
                            {
                                if (!IsValid(perfElement.Value) || String.IsNullOrWhiteSpace(perfElement.Value.ToString()))
                                    continue;
                                ops = ((JArray) perfElement.Value)?.ToObject<ProtoStatsValue[]>();
                                
                            }
                            catch (Exception  ex)
                            {
                                _trace.Error($"Failed to parse payload {perfElement.Value}", ex);
                                throw new IsilonConnectorException("An error occurred collecting data from the Isilon appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.",ex);
                                
                            }
                            if (ops == null || !ops.Any())
                                continue;
                            foreach (var entry in ops)
                            {
                                // Track operations total
                                if (entry.OpCount.HasValue)
                                {
                                    // Protocol counters start at -1 to mean never reported, so
                                    // each counter is lifted to 0 before its first addition. The
                                    // total counts every entry with an op_count. The per-class
                                    // counters take only the listed class names and ignore any
                                    // other name.
                                    var ioCount = ParseValue(entry.OpCount.Value);
                                    if(protoInfo.OperationsTotal < 0) protoInfo.OperationsTotal = 0;
                                    if(nodeInfo.OperationsTotal < 0) nodeInfo.OperationsTotal = 0;
                                    protoInfo.OperationsTotal += ioCount;
                                    nodeInfo.OperationsTotal += ioCount;
                                    
                                    if (!string.IsNullOrWhiteSpace(entry.ClassName))
                                    {
                                        switch (entry.ClassName)
                                        {
                                            case "namespace_read":
                                                if(protoInfo.OperationsNamespaceRead < 0) protoInfo.OperationsNamespaceRead = 0;
                                                if(nodeInfo.OperationsNamespaceRead < 0) nodeInfo.OperationsNamespaceRead = 0;
                                                protoInfo.OperationsNamespaceRead += ioCount;
                                                nodeInfo.OperationsNamespaceRead += ioCount;
                                                break;
                                            case "write":
                                                if(protoInfo.OperationsWrite < 0) protoInfo.OperationsWrite = 0;
                                                if(nodeInfo.OperationsWrite < 0) nodeInfo.OperationsWrite = 0;
                                                protoInfo.OperationsWrite += ioCount;
                                                nodeInfo.OperationsWrite += ioCount;
                                                break;
                                            case "delete":
                                                if(protoInfo.OperationsDelete < 0) protoInfo.OperationsDelete = 0;
                                                if(nodeInfo.OperationsDelete < 0) nodeInfo.OperationsDelete = 0;
                                                protoInfo.OperationsDelete += ioCount;
                                                nodeInfo.OperationsDelete += ioCount;
                                                break;
                                            case "other":
                                                if(protoInfo.OperationsOther < 0) protoInfo.OperationsOther = 0;
                                                if(nodeInfo.OperationsOther < 0) nodeInfo.OperationsOther = 0;
                                                protoInfo.OperationsOther += ioCount;
                                                nodeInfo.OperationsOther += ioCount;
                                                break;
                                            case "session_state":
                                                if(protoInfo.OperationsSessionState < 0) protoInfo.OperationsSessionState = 0;
                                                if(nodeInfo.OperationsSessionState < 0) nodeInfo.OperationsSessionState = 0;
                                                protoInfo.OperationsSessionState += ioCount;
                                                nodeInfo.OperationsSessionState += ioCount;
                                                break;
                                            case "state_change":
                                                if(protoInfo.OperationsStateChange < 0) protoInfo.OperationsStateChange = 0;
                                                if(nodeInfo.OperationsStateChange < 0) nodeInfo.OperationsStateChange = 0;
                                                protoInfo.OperationsStateChange += ioCount;
                                                nodeInfo.OperationsStateChange += ioCount;
                                                break;
                                            case "create":
                                                if(protoInfo.OperationsCreate < 0) protoInfo.OperationsCreate = 0;
                                                if(nodeInfo.OperationsCreate < 0) nodeInfo.OperationsCreate = 0;
                                                protoInfo.OperationsCreate += ioCount;
                                                nodeInfo.OperationsCreate += ioCount;
                                                break;
                                        }
                                    }
                                }

                                // Each entry folds its time_avg into the latency averages with the
                                // batch weight, so a payload with several classes shifts the
                                // average several times in one batch. Example: latency 10, count 2
                                // and time_avg 30.4, rounded to 30, give (10 + 30) / 2 = 20.
                                if (entry.TimeAvg.HasValue)
                                {
                                    protoInfo.Latency = (protoInfo.Latency * (_collectionCount - 1) +  ParseValue(entry.TimeAvg.Value))/_collectionCount;
                                    nodeInfo.Latency = (nodeInfo.Latency * (_collectionCount - 1) + ParseValue(entry.TimeAvg.Value))/_collectionCount;
                                }
                            }

                            // Both values are struct copies; without this write-back the operation
                            // and latency updates above are lost.
                            _nodeStats[nodeId] = nodeInfo;
                            _protoStats[protoName] = protoInfo;
                        }
                        // ReSharper disable once CanBeReplacedWithTryCastAndCheckForNull
                        else if (perfElement.Key.StartsWith("node.clientstats.active."))
                        {
                            if (IsValid(perfElement.Value))
                            {
                                // A non-integer value counts as 0, but it still creates the node's
                                // entry.
                                var activeCount = ParseValue(long.TryParse(perfElement.Value.ToString(), out var vActive)
                                    ? vActive
                                    : 0);

                                if (_activeClients.ContainsKey(nodeId))
                                    _activeClients[nodeId] += activeCount;
                                else
                                    _activeClients.Add(nodeId, activeCount);
                            }
                        }
                        // ReSharper disable once CanBeReplacedWithTryCastAndCheckForNull
                        else if (perfElement.Key.StartsWith("node.clientstats.connected."))
                        {
                            if (IsValid(perfElement.Value))
                            {
                                var connectedCount = ParseValue(long.TryParse(perfElement.Value.ToString(), out var vConnected)
                                    ? vConnected
                                    : 0);

                                if (_connectedClients.ContainsKey(nodeId))
                                    _connectedClients[nodeId] += connectedCount;
                                else
                                    _connectedClients.Add(nodeId, connectedCount);
                            }
                        }
                        break;
                }
            }

            // Client counts are averaged into every known node once per batch. A node with no
            // client stats contributes 0. The key array is a copy, which lets the loop assign into
            // the dictionary without breaking the enumeration.
            foreach (var node in _nodeStats.Keys.ToArray())
            {
                var stat = _nodeStats[node];
                var activeClients = _activeClients.ContainsKey(node) ? _activeClients[node] : 0;
                var connectedClients = _connectedClients.ContainsKey(node) ? _connectedClients[node] : 0;
                stat.ActiveClients = (stat.ActiveClients * (_collectionCount - 1) + activeClients)/_collectionCount;
                stat.ConnectedClients = (stat.ConnectedClients * (_collectionCount - 1) + connectedClients) / _collectionCount;
                _nodeStats[node] = stat;
            }
        }

        /// <summary>
        /// Only null counts as invalid; empty text and zero pass.
        /// </summary>
        private static bool IsValid(object value)
        {
            return value != null;
        }

        /// <summary>
        /// Client totals are summed over all nodes and cast to int. Protocol counters still at -1
        /// are left null so the serializer omits them. With resetCounters true, the cluster
        /// averages, client sums and protocol entries restart after the record is built, while node
        /// stats and the time window carry on.
        /// </summary>
        public PerformanceRecord OutputPerf(bool resetCounters)
        {
            if (_lastCollectionTimestamp <= 0)
                return null;

            var record = new PerformanceRecord();
            var dateTime = DateTimeOffset
                .FromUnixTimeSeconds(_lastCollectionTimestamp).DateTime;
            // The s format gives yyyy-MM-ddTHH:mm:ss, and the Z is appended by hand because the
            // DateTime from FromUnixTimeSeconds is in UTC.
            record.Timestamp = $"{dateTime:s}Z"; 
            record.ThroughputRead = (int) _throughputRead;
            record.ThroughputWrite = (int) _throughputWrite;
            record.ConnectedClients = (int) GetConnectedClients();
            record.ActiveClients = (int) GetActiveClients();
            record.ErrorsInRate = _errorsInRate;
            record.ErrorsOutRate = _errorsOutRate;
            record.Protocols = new List<P>();

            foreach (var key in _protoStats.Keys)
            {
                var proto = _protoStats[key];
                var p = new P();
                // Only entries whose names start with nfs or smb get a class; otherwise Class
                // stays null and is omitted.
                if(proto.ProtoClass?.Length > 0)
                    p.Class = proto.ProtoClass;
                p.Id = proto.ProtoName;
                // The long latency average is converted to ulong for the record.
                p.Latency = (ulong) proto.Latency;
                if(proto.OperationsTotal >= 0)
                    p.OperationsTotal = proto.OperationsTotal;
                if(proto.OperationsDelete >= 0)
                    p.OperationsDelete = proto.OperationsDelete;
                if(proto.OperationsNamespaceRead >= 0)
                    p.OperationsNamespaceRead = proto.OperationsNamespaceRead;
                if(proto.OperationsWrite >= 0)
                    p.OperationsWrite = proto.OperationsWrite;
                if(proto.OperationsSessionState >= 0)
                    p.OperationsSessionState = proto.OperationsSessionState;
                if(proto.OperationsStateChange >= 0)
                    p.OperationsStateChange = proto.OperationsStateChange;
                if(proto.OperationsOther >= 0)
                    p.OperationsOther = proto.OperationsOther;
                if(proto.OperationsCreate >= 0)
                    p.OperationsCreate = proto.OperationsCreate;
                record.Protocols.Add(p);
            }

            if (resetCounters)
                Reset();

            return record;
        }

        /// <summary>
        /// Summarises everything gathered since construction, because Reset touches neither node
        /// stats nor the time window. The sample interval is a fixed two minutes. Node entries
        /// start at zero rather than -1, so their operation and client fields normally pass the
        /// non-negative checks and are filled in.
        /// </summary>
        public PerfConfig GetPerformanceConfiguration(string clusterName)
        {
            var config = new PerfConfig
            {
                NodeStats = new List<NodeStat>(),
                ClusterName = clusterName,
                CollectionStart = DateTimeOffset.FromUnixTimeSeconds(_startCollectionTimestamp).UtcDateTime,
                CollectionEnd = DateTimeOffset.FromUnixTimeSeconds(_lastCollectionTimestamp).UtcDateTime,
                SampleInterval = TimeSpan.FromMinutes(2),
            };
            foreach (var entry in _nodeStats)
            {
                var stats = entry.Value;
                var nodeStat = new NodeStat
                {
                    NodeId = entry.Key,
                    Latency = stats.Latency,
                    OperationsTotal = stats.OperationsTotal,
                };
                if(stats.OperationsDelete >= 0)
                    nodeStat.OperationsDelete = stats.OperationsDelete;
                if(stats.OperationsNamespaceRead >= 0)
                    nodeStat.OperationsNamespaceRead = stats.OperationsNamespaceRead;
                if(stats.OperationsWrite >= 0)
                    nodeStat.OperationsWrite = stats.OperationsWrite;
                if(stats.OperationsSessionState >= 0)
                    nodeStat.OperationsSessionState = stats.OperationsSessionState;
                if(stats.OperationsStateChange >= 0)
                    nodeStat.OperationsStateChange = stats.OperationsStateChange;
                if(stats.OperationsOther >= 0)
                    nodeStat.OperationsOther = stats.OperationsOther;
                if(stats.OperationsCreate >= 0)
                    nodeStat.OperationsCreate = stats.OperationsCreate;
                if(stats.ActiveClients >= 0)
                    nodeStat.ClientsActive = stats.ActiveClients;
                if(stats.ConnectedClients >= 0)
                    nodeStat.ClientsConnected = stats.ConnectedClients;
                if(stats.OldestCacheAge >= 0)
                    nodeStat.HighestCacheAge = stats.OldestCacheAge;
                if(stats.NewestCacheAge >= 0)
                    nodeStat.LowestCacheAge = stats.NewestCacheAge;
                config.NodeStats.Add(nodeStat);
            }

            return config;
        }

        /// <summary>
        /// Returns a copy of the stored struct, so callers must store it back after changing it. A
        /// new protocol is registered at once with its counters at -1.
        /// </summary>
        private ProtoStatsT GetProtocolStats(string protocol)
        {

            ProtoStatsT protoInfo;
            if (_protoStats.ContainsKey(protocol))
                protoInfo = _protoStats[protocol];
            else
            {
                protoInfo = new ProtoStatsT(protocol);
                _protoStats.Add(protocol, protoInfo);
            }

            return protoInfo;
        }

        /// <summary>
        /// Returns a copy like GetProtocolStats, but a new node is registered with its counters at
        /// zero and the given name.
        /// </summary>
        private ProtoStatsT GetNodeStats(long nodeId, string nodeName)
        {
            ProtoStatsT nodeInfo;
            if (_nodeStats.ContainsKey(nodeId))
                nodeInfo = _nodeStats[nodeId];
            else
            {
                nodeInfo = new ProtoStatsT
                {
                    NodeId = nodeId,
                    ProtoName = nodeName,
                };
                _nodeStats.Add(nodeId, nodeInfo);
            }

            return nodeInfo;
        }

        /// <summary>
        /// Whole values pass through unchanged. Fractional values get one half added and are
        /// truncated toward zero: 2.3 gives 2, 2.5 gives 3, and 7.0 gives 7.
        /// </summary>
        private static long ParseValue(double value)
        {
            if (!(Math.Abs(value % 1) < double.Epsilon))
                return (long) (value + .5);
            return (long) value;
        }

        /// <summary>
        /// Totals across all nodes, using sums gathered since the last Reset.
        /// </summary>
        private double GetConnectedClients()
        {
            return _connectedClients.Sum(elem => elem.Value);
        }

        private double GetActiveClients()
        {
            return _activeClients.Sum(elem => elem.Value);
        }

        /// <summary>
        /// Restarts the averages from 0 and clears the client sums and the protocol entries. Node
        /// stats, cache ages and both timestamps are kept.
        /// </summary>
        private void Reset()
        {
            _collectionCount = 0;
            _throughputRead = 0;
            _throughputWrite = 0;
            _connectedClients.Clear();
            _activeClients.Clear();
            _errorsInRate = 0;
            _errorsOutRate = 0;
            _protoStats.Clear();
        }
    }
}
