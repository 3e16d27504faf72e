using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.AssetType.Isilon.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Isilon.Models
{
    /// <summary>
    /// Accumulates samples across collection passes into running averages, sums and min/max
    /// figures, kept per protocol and per node, until OutputPerf is asked to reset.
    /// </summary>
    internal class IsilonPerf
    {
        private readonly Dictionary<long, long> _activeClients = new Dictionary<long, long>();
        private readonly Dictionary<long, long> _connectedClients = new Dictionary<long, long>();

        private readonly Dictionary<long, ProtoStatsT> _nodeStats = new Dictionary<long, ProtoStatsT>();
        private readonly Dictionary<string, ProtoStatsT> _protoStats = new Dictionary<string, ProtoStatsT>();
        private readonly ITrace _trace;
        private float _errorsInRate;
        private float _errorsOutRate;
        /// <summary>
        /// -1 marks "no sample seen yet"; the first non-negative sample time replaces it.
        /// </summary>
        private long _startCollectionTimestamp = -1;
        private long _lastCollectionTimestamp = -1;
        private long _collectionCount;
        /// <summary>
        /// Starts at -1; the first running-average step uses weight 0 for it, so the first sample
        /// replaces it. Reset sets 0 instead.
        /// </summary>
        private long _throughputRead = -1;
        private long _throughputWrite = -1;

        public IsilonPerf(ITrace trace)
        {
            _trace = new ContextLogger(trace, nameof(IsilonPerf));
        }

        public void ProcessPerformanceInfo(StatsInfo performanceInfo)
        {
            // A null or empty batch is dropped before the counter moves, so it does not dilute any
            // average.
            if (performanceInfo?.Stats == null || !performanceInfo.Stats.Any())
                return;

            // Counting happens after the samples are folded in, so the first batch uses count 0
            // and takes the new value as it is, e.g. (0*0 + 100) / 1 = 100.
            // Client counts are summed per batch, so those from earlier batches are dropped.
            _activeClients.Clear();
            _connectedClients.Clear();

            foreach (var item in performanceInfo.Stats)
            {
                if (item == null || string.IsNullOrEmpty(item.Key))
                    continue;

                var nodeId = ParseValue(item.DevId);
                var nodeName = $"Node {nodeId}";
                // Sample times are Unix seconds; ParseValue rounds fractional seconds, e.g. 1.6
                // becomes 2.
                var time = ParseValue(item.Time);
                // Samples with a negative time are skipped and touch neither the timestamps nor
                // any figure.
                if (time < 0)
                    continue;

                // Keeps the earliest and latest sample time seen across every batch since
                // construction; Reset does not clear them.
                _startCollectionTimestamp = _startCollectionTimestamp >= 0 ? Math.Min(time, _startCollectionTimestamp) : time;
                _lastCollectionTimestamp = Math.Max(time, _lastCollectionTimestamp);

                switch (item.Key)
                {
                    case "cluster.net.ext.bytes.in.rate":
                        {
                            var valueStr = IsValid(item.Value) ? item.Value.ToString() : "";
                            // A value that does not parse as a whole number, such as "12.5",
                            // counts as 0 in the average.
                            var valueLong = long.TryParse(valueStr, out var valueLongValue) ? ParseValue(valueLongValue) : 0;

                            // Integer division truncates, e.g. (10*2 + 5) / 3 = 8.
                            _throughputRead = (_throughputRead * _collectionCount + valueLong) / (_collectionCount + 1);
                            break;
                        }

                    case "cluster.net.ext.bytes.out.rate":
                        {
                            var valueStr = IsValid(item.Value) ? item.Value.ToString() : "";
                            var valueLong = long.TryParse(valueStr, out var valueLongValue) ? ParseValue(valueLongValue) : 0;

                            _throughputWrite = (_throughputWrite * _collectionCount + valueLong) / (_collectionCount + 1);
                            break;
                        }

                    case "node.ifs.cache.oldest_page_age":
                        {
                            if (!IsValid(item.Value))
                                break;

                            // An empty cache-age value skips the whole sample through the
                            // enclosing foreach, not just this case.
                            if (string.IsNullOrWhiteSpace(item.Value.ToString()))
                                continue;

                            var value = long.TryParse(item.Value.ToString(), out var valueLongValue) ? ParseValue(valueLongValue) : 0;

                            // ProtoStatsT is a struct, so the copy taken here must be written back
                            // to the dictionary after it is changed.
                            var nodeStats = !_nodeStats.ContainsKey(nodeId) ? new ProtoStatsT { NodeId = nodeId, ProtoName = nodeName } : _nodeStats[nodeId];
                            nodeStats.OldestCacheAge = Math.Max(nodeStats.OldestCacheAge, value);
                            // Zero or below means "not yet set", so the first value taken is kept
                            // as the newest age.
                            nodeStats.NewestCacheAge = nodeStats.NewestCacheAge <= 0 ? value : Math.Min(nodeStats.NewestCacheAge, value);

                            if (_nodeStats.ContainsKey(nodeId))
                                _nodeStats[nodeId] = nodeStats;
                            else
                                _nodeStats.Add(nodeId, nodeStats);
                            break;
                        }

                    case "cluster.net.ext.errors.in.rate":
                        {
                            if (IsValid(item.Value))
                            {
                                float value = 0;
                                // A value that does not parse as text falls back to a direct cast,
                                // which throws if the boxed value is not a float.
                                if (float.TryParse(item.Value.ToString(), out value))
                                    _errorsInRate = (_errorsInRate * _collectionCount + value ) / (_collectionCount + 1);
                                else
                                    _errorsInRate = (_errorsInRate * _collectionCount + (float)item.Value ) / (_collectionCount + 1);
                            }
                            break;
                        }

                    case "cluster.net.ext.errors.out.rate":
                        {
                            if (IsValid(item.Value))
                            {
                                float value = 0;
                                if (float.TryParse(item.Value.ToString(), out value))
                                    _errorsOutRate = (_errorsOutRate * _collectionCount + value) / (_collectionCount + 1);
                                else
                                    _errorsOutRate = (_errorsOutRate * _collectionCount + (float)item.Value) / (_collectionCount + 1);
                            }

                            break;
                        }

                    default:
                        {
                            if (item.Key.StartsWith("node.protostats."))
                            {
                                // 16 is the length of "node.protostats.", so the remainder is the
                                // protocol name.
                                var protocol = item.Key.Substring(16);

                                var protoStats = GetProtocolStats(protocol);
                                // Both are struct copies; the changes below only take effect
                                // through the write-back after the loop.
                                var nodeStats = GetNodeStats(nodeId, nodeName);

                                ProtoStatsValue[] protoStatsResult;
                                try
                                {
                                    // This break leaves the switch, so the protocol and node
                                    // entries created just above are kept with their defaults.
                                    if (!IsValid(item.Value) || string.IsNullOrWhiteSpace(item.Value.ToString()))
                                        break;

                                    protoStatsResult = ((JArray)item.Value).ToObject<ProtoStatsValue[]>();
                                }
                                catch (Exception e)
                                {
                                    _trace.Error($"Failed to parse payload {item.Value}", e);

                                    // Any payload that is not a JSON array of stats stops the
                                    // whole collection pass.
                                    throw new IsilonConnectorException("An error occurred collecting data from the Isilon appliance.\r\n Retry the collection.\r\n If this does not resolve the issue contact support.",
                                        e);
                                }

                                if (protoStatsResult == null || !protoStatsResult.Any())
                                    break;

                                foreach (var element in protoStatsResult)
                                {
                                    if (element.OpCount != null)
                                    {
                                        var opCount = ParseValue(element.OpCount.GetValueOrDefault());

                                        // -1 means "never reported"; it is lifted to 0 before the
                                        // first add so the count starts correctly.
                                        if (protoStats.OperationsTotal < 0)
                                            protoStats.OperationsTotal = 0;

                                        if (nodeStats.OperationsTotal < 0)
                                            nodeStats.OperationsTotal = 0;

                                        protoStats.OperationsTotal += opCount;
                                        nodeStats.OperationsTotal += opCount;

                                        // Class names outside the listed ones count only toward
                                        // the total.
                                        if (!string.IsNullOrWhiteSpace(element.ClassName))
                                        {
                                            switch (element.ClassName)
                                            {
                                                case "namespace_read":
                                                    {
                                                        if (protoStats.OperationsNamespaceRead < 0)
                                                            protoStats.OperationsNamespaceRead = 0;

                                                        if (nodeStats.OperationsNamespaceRead < 0)
                                                            nodeStats.OperationsNamespaceRead = 0;

                                                        protoStats.OperationsNamespaceRead += opCount;
                                                        nodeStats.OperationsNamespaceRead += opCount;
                                                        break;
                                                    }

                                                case "write":
                                                    {
                                                        if (protoStats.OperationsWrite < 0)
                                                            protoStats.OperationsWrite = 0;

                                                        if (nodeStats.OperationsWrite < 0)
                                                            nodeStats.OperationsWrite = 0;

                                                        protoStats.OperationsWrite += opCount;
                                                        nodeStats.OperationsWrite += opCount;
                                                        break;
                                                    }

                                                case "delete":
                                                    {
                                                        if (protoStats.OperationsDelete < 0)
                                                            protoStats.OperationsDelete = 0;

                                                        if (nodeStats.OperationsDelete < 0)
                                                            nodeStats.OperationsDelete = 0;

                                                        protoStats.OperationsDelete += opCount;
                                                        nodeStats.OperationsDelete += opCount;
                                                        break;
                                                    }

                                                case "other":
                                                    {
                                                        if (protoStats.OperationsOther < 0)
                                                            protoStats.OperationsOther = 0;

                                                        if (nodeStats.OperationsOther < 0)
                                                            nodeStats.OperationsOther = 0;

                                                        protoStats.OperationsOther += opCount;
                                                        nodeStats.OperationsOther += opCount;
                                                        break;
                                                    }

                                                case "session_state":
                                                    {
                                                        if (protoStats.OperationsSessionState < 0)
                                                            protoStats.OperationsSessionState = 0;

                                                        if (nodeStats.OperationsSessionState < 0)
                                                            nodeStats.OperationsSessionState = 0;

                                                        protoStats.OperationsSessionState += opCount;
                                                        nodeStats.OperationsSessionState += opCount;
                                                        break;
                                                    }

                                                case "state_change":
                                                    {
                                                        if (protoStats.OperationsStateChange < 0)
                                                            protoStats.OperationsStateChange = 0;

                                                        if (nodeStats.OperationsStateChange < 0)
                                                            nodeStats.OperationsStateChange = 0;

                                                        protoStats.OperationsStateChange += opCount;
                                                        nodeStats.OperationsStateChange += opCount;
                                                        break;
                                                    }

                                                case "create":
                                                    {
                                                        if (protoStats.OperationsCreate < 0)
                                                            protoStats.OperationsCreate = 0;

                                                        if (nodeStats.OperationsCreate < 0)
                                                            nodeStats.OperationsCreate = 0;

                                                        protoStats.OperationsCreate += opCount;
                                                        nodeStats.OperationsCreate += opCount;
                                                        break;
                                                    }
                                            }
                                        }
                                    }

                                    if (element.TimeAvg != null)
                                    {
                                        // Each element averages in with the same weight, so
                                        // several elements in one batch pull the latency toward
                                        // the later ones.
                                        protoStats.Latency = (protoStats.Latency * _collectionCount + ParseValue(element.TimeAvg.GetValueOrDefault())) /
                                                             (_collectionCount + 1);
                                        nodeStats.Latency = (nodeStats.Latency * _collectionCount + ParseValue(element.TimeAvg.GetValueOrDefault())) /
                                                            (_collectionCount + 1);
                                    }
                                }

                                // Writes the changed struct copies back; without this the counts
                                // would be lost.
                                _nodeStats[nodeId] = nodeStats;
                                _protoStats[protocol] = protoStats;
                            }
                            else if (item.Key.StartsWith("node.clientstats.active."))
                            {
                                if (!IsValid(item.Value))
                                {
                                    continue;
                                }
                                var value = item.Value.ToString();
                                var valueLong = long.TryParse(value, out var valueLongValue) ? ParseValue(valueLongValue) : 0;

                                // Client counts from every matching key of a node in this batch
                                // add together.
                                if (_activeClients.ContainsKey(nodeId))
                                    _activeClients[nodeId] += valueLong;
                                else
                                    _activeClients.Add(nodeId, valueLong);
                            }
                            else if (item.Key.StartsWith("node.clientstats.connected."))
                            {
                                if (!IsValid(item.Value))
                                {
                                    continue;
                                }
                                var value = item.Value.ToString();
                                var valueLong = long.TryParse(value, out var valueLongValue) ? ParseValue(valueLongValue) : 0;

                                if (_connectedClients.ContainsKey(nodeId))
                                    _connectedClients[nodeId] += valueLong;
                                else
                                    _connectedClients.Add(nodeId, valueLong);
                            }

                            break;
                        }
                }
            }

            // ToArray takes a snapshot of the keys so the dictionary can be written to while the
            // loop runs.
            foreach (var nodeId in _nodeStats.Keys.ToArray())
            {
                var nodeStats = _nodeStats[nodeId];
                // A node with no client samples averages in 0.
                var activeClients = _activeClients.ContainsKey(nodeId) ? _activeClients[nodeId] : 0;
                var connectedClients = _connectedClients.ContainsKey(nodeId) ? _connectedClients[nodeId] : 0;

                nodeStats.ActiveClients = (nodeStats.ActiveClients * _collectionCount + activeClients) / (_collectionCount + 1);
                nodeStats.ConnectedClients = (nodeStats.ConnectedClients * _collectionCount + connectedClients) / (_collectionCount + 1);

                _nodeStats[nodeId] = nodeStats;
            }

            _collectionCount++;
        }

        private static bool IsValid(object value)
        {
            return !(value is null);
        }

        /// <summary>
        /// Returns null until a sample with a positive time has been seen.
        /// </summary>
        public PerformanceRecord OutputPerf(bool resetCounters)
        {
            if(_lastCollectionTimestamp <= 0)
                return null;

            var performance = new PerformanceRecord();
            // The value is taken as UTC seconds, and the "Z" suffix marks it as UTC.
            var receivedAt = DateTimeOffset.FromUnixTimeSeconds(_lastCollectionTimestamp).DateTime;

            performance.Timestamp = $"{receivedAt:s}Z";
            // Narrowing to int wraps values above int.MaxValue.
            performance.ThroughputRead = (int)_throughputRead;
            performance.ThroughputWrite = (int)_throughputWrite;
            performance.ConnectedClients = (int)GetConnectedClients();
            performance.ActiveClients = (int)GetActiveClients();
            performance.ErrorsInRate = _errorsInRate;
            performance.ErrorsOutRate = _errorsOutRate;
            performance.Protocols = new List<ProtocolRecord>();

            foreach (var key in _protoStats.Keys)
            {
                var proto = _protoStats[key];
                var p = new ProtocolRecord();
                
                // An empty class is left null so the JSON output omits it.
                if (proto.ProtoClass?.Length > 0)
                    p.Class = proto.ProtoClass;

                p.Id = proto.ProtoName;
                // Latency is cast to an unsigned value; a negative average turns into a very large
                // number.
                p.Latency = (ulong)proto.Latency;

                // Counters still at -1 stay null and are left out of the JSON.
                if (proto.OperationsTotal >= 0)
                    p.OperationsTotal = proto.OperationsTotal;

                if (proto.OperationsDelete >= 0)
                    p.OperationsDelete = proto.OperationsDelete;

                if (proto.OperationsNamespaceRead >= 0)
                    p.OperationsNamespaceRead = proto.OperationsNamespaceRead;

                if (proto.OperationsWrite >= 0)
                    p.OperationsWrite = proto.OperationsWrite;

                if (proto.OperationsSessionState >= 0)
                    p.OperationsSessionState = proto.OperationsSessionState;

                if (proto.OperationsStateChange >= 0)
                    p.OperationsStateChange = proto.OperationsStateChange;

                if (proto.OperationsOther >= 0)
                    p.OperationsOther = proto.OperationsOther;

                if (proto.OperationsCreate >= 0)
                    p.OperationsCreate = proto.OperationsCreate;

                performance.Protocols.Add(p);
            }

            // Reset runs after the record is built so the record holds the figures from before the
            // reset.
            if(resetCounters)
                Reset();

            return performance;
        }

        /// <summary>
        /// With no samples the timestamps are -1, which gives one second before the Unix epoch.
        /// </summary>
        public PerfConfig GetPerformanceConfiguration(string clusterName)
        {
            var perfConfig = new PerfConfig
            {
                NodeStats = new List<NodeStat>(),
                ClusterName = clusterName,
                CollectionStart = DateTimeOffset.FromUnixTimeSeconds(_startCollectionTimestamp).UtcDateTime,
                CollectionEnd = DateTimeOffset.FromUnixTimeSeconds(_lastCollectionTimestamp).UtcDateTime,
                SampleInterval = TimeSpan.FromMinutes(2)
            };

            foreach (var node in _nodeStats)
            {
                var nodeStats = node.Value;

                var nodeResult = new NodeStat
                {
                    NodeId = node.Key,
                    Latency = nodeStats.Latency,
                    OperationsTotal = nodeStats.OperationsTotal
                };

                if (nodeStats.OperationsDelete >= 0)
                    nodeResult.OperationsDelete = nodeStats.OperationsDelete;

                if (nodeStats.OperationsNamespaceRead >= 0)
                    nodeResult.OperationsNamespaceRead = nodeStats.OperationsNamespaceRead;

                if (nodeStats.OperationsWrite >= 0)
                    nodeResult.OperationsWrite = nodeStats.OperationsWrite;

                if (nodeStats.OperationsSessionState >= 0)
                    nodeResult.OperationsSessionState = nodeStats.OperationsSessionState;

                if (nodeStats.OperationsStateChange >= 0)
                    nodeResult.OperationsStateChange = nodeStats.OperationsStateChange;

                if (nodeStats.OperationsOther >= 0)
                    nodeResult.OperationsOther = nodeStats.OperationsOther;

                if (nodeStats.OperationsCreate >= 0)
                    nodeResult.OperationsCreate = nodeStats.OperationsCreate;

                if (nodeStats.ActiveClients >= 0)
                    nodeResult.ClientsActive = nodeStats.ActiveClients;

                if (nodeStats.ConnectedClients >= 0)
                    nodeResult.ClientsConnected = nodeStats.ConnectedClients;

                // Reset clears neither the cache ages nor the client averages; the ages carry over
                // between outputs, and the averages start again from the first batch after it.
                if (nodeStats.OldestCacheAge >= 0)
                    nodeResult.HighestCacheAge = nodeStats.OldestCacheAge;

                if (nodeStats.NewestCacheAge >= 0)
                    nodeResult.LowestCacheAge = nodeStats.NewestCacheAge;

                perfConfig.NodeStats.Add(nodeResult);
            }

            return perfConfig;
        }

        private ProtoStatsT GetProtocolStats(string protocol)
        {
            ProtoStatsT protoStats;
            if (_protoStats.ContainsKey(protocol))
            {
                protoStats = _protoStats[protocol];
            }
            else
            {
                protoStats = new ProtoStatsT(protocol);
                _protoStats.Add(protocol, protoStats);
            }

            return protoStats;
        }

        private ProtoStatsT GetNodeStats(long nodeId, string nodeName)
        {
            ProtoStatsT protoStats;
            if (_nodeStats.ContainsKey(nodeId))
            {
                protoStats = _nodeStats[nodeId];
            }
            else
            {
                protoStats = new ProtoStatsT {NodeId = nodeId, ProtoName = nodeName};
                _nodeStats.Add(nodeId, protoStats);
            }

            return protoStats;
        }

        /// <summary>
        /// Whole numbers are kept as they are, other values round half up, e.g. 2.5 to 3 and -2.5
        /// to -2.
        /// </summary>
        private static long ParseValue(double value)
        {
            return Math.Abs(value % 1) < double.Epsilon ? (long)value : (long)(value + 0.5);
        }

        private double GetConnectedClients()
        {
            return _connectedClients.Sum(elem => elem.Value);
        }

        private double GetActiveClients()
        {
            return _activeClients.Sum(elem => elem.Value);
        }

        /// <summary>
        /// Node stats and the collection timestamps survive a reset; only the cluster and protocol
        /// figures start again.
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
