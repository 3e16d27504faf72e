/*
 * Represents one performance sample: CPU load parsed from a node processor response, plus
 * per-volume counters parsed from one or more volume responses. Each entry keeps a link to the
 * previous sample. Both the CPU percentage and each volume's rates are computed as deltas against
 * that sample, so entries are built in time order with the prior entry passed in. Only the
 * timestamp, the volume records and the CPU figure are serialized.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppPerformanceEntry
    {
        /// <summary>
        /// Null for the first sample, which makes Cpu 0 and leaves every volume without a previous
        /// record.
        /// </summary>
        readonly NetAppPerformanceEntry _previousEntry;
        /// <summary>
        /// Seconds since 1970. Each parsed volume response overwrites it, so the last response sets
        /// Timestamp.
        /// </summary>
        ulong _epochTimestamp;

        #region Transmitable Properties

        [JsonProperty("t")]
        public DateTime Timestamp
        {
            get
            {
                return new DateTime(1970, 01, 01)
                    .AddSeconds(_epochTimestamp);
            }
        }

        [JsonProperty("r")]
        public IEnumerable<NetAppPerformanceVolumeCounters> PerfData { get; private set; }

        #endregion

        [JsonIgnore]
        public ulong CpuBusyTime { get; private set; }

        [JsonIgnore]
        public ulong CpuElapsedTime { get; private set; }

        [JsonProperty("c")]
        public Decimal Cpu
        {
            get
            {
                // For example, busy rising from 1,000 to 1,250 while elapsed rises from 10,000 to
                // 11,000 gives 100*250/1000 = 25.00. Equal elapsed values return 0 instead of
                // dividing by zero.
                return _previousEntry == null || CpuElapsedTime == _previousEntry.CpuElapsedTime
                    ? decimal.Zero
                    : Decimal.Round(Convert.ToDecimal(100d *
                          (CpuBusyTime - _previousEntry.CpuBusyTime) /
                          (CpuElapsedTime - _previousEntry.CpuElapsedTime)), 2);
            }
        }

        public NetAppPerformanceEntry(NetAppPerformanceEntry previousEntry, XElement cpuData, IEnumerable<XElement> listOfPerfData)
        {
            _previousEntry = previousEntry;

            // A null cpuData leaves both CPU totals at 0, while the volume data is still parsed.
            ParseCpuData(cpuData);

            foreach (var perf in listOfPerfData)
            {
                ParsePerfData(perf);
            }
        }

        private void ParseCpuData(XElement cpuData)
        {
            if (null == cpuData)
                return;

            var ns = cpuData.GetDefaultNamespace();

            if (ns == null)
                return;

            // Element returns the first match, so only the first node instance's counters are
            // read.
            var counters = cpuData.Element(ns + "instances")?
                .Element(ns + "instance-data")?
                .Element(ns + "counters");

            if (counters == null)
                return;

            foreach (XElement dataElements in counters.Elements())
            {
                switch (dataElements.Element(ns + "name")?.Value)
                {
                    case "avg_processor_busy":
                    case "processor_busy":
                        // A missing value element counts as 0. A value that is not an unsigned
                        // integer makes Parse throw, which aborts the whole entry.
                        CpuBusyTime = UInt64.Parse(dataElements.Element(ns + "value")?.Value ?? "0");
                        break;
                    case "cpu_elapsed_time":
                    case "processor_elapsed_time":
                        CpuElapsedTime = UInt64.Parse(dataElements.Element(ns + "value")?.Value ?? "0");
                        break;
                    default:
                        break;
                }
            }
        }

        private void ParsePerfData(XElement perfData)
        {
            var list = new List<NetAppPerformanceVolumeCounters>();

            var ns = perfData.GetDefaultNamespace();
            if(null != ns)
            {
                _epochTimestamp = UInt64.Parse(perfData.Element(ns + "timestamp")?.Value ?? "0");
                var instances = perfData.Element(ns + "instances");
                // Each instance is matched to the previous entry's record by id. Elapsed is the
                // gap between the two timestamps, for example 1,060 − 1,000 = 60. With no previous
                // entry the lifted subtraction is null, and elapsed falls back to the raw
                // timestamp. AddRange runs the query at once, so it uses the timestamp just read
                // from this response.
                if(null != instances)
                    list.AddRange(instances.Elements()
                        .Select(instance => new
                        {
                            instance,
                            id = GetInstanceUuid(instance)
                        })
                        .Select(x => new
                        {
                            x.instance,
                            x.id,
                            previousPerfRecord = _previousEntry?
                            .PerfData?
                            .FirstOrDefault(r => r.Id == x.id)
                        })
                        .Select(r => new
                        {
                            r.id,
                            r.previousPerfRecord,
                            r.instance,
                            elapsed = _epochTimestamp - _previousEntry?._epochTimestamp ??
                            _epochTimestamp
                        })
                        .Select(r => new NetAppPerformanceVolumeCounters(
                            r.id, 
                            r.previousPerfRecord, 
                            r.instance,
                            r.elapsed)));
            }

            // The first response sets PerfData to its own list, and later responses are appended
            // to that same list, which is why the cast to List holds.
            if(PerfData == null)
            {
                PerfData = list;
                return;
            }

            ((List<NetAppPerformanceVolumeCounters>)PerfData).AddRange(list);
        }

        /// <summary>
        /// Prefers a direct uuid child and falls back to the instance_uuid counter; returns null if
        /// neither is present.
        /// </summary>
        private string GetInstanceUuid(XElement instance)
        {
            var ns = instance.GetDefaultNamespace();

            return instance.Element(ns + "uuid")?.Value ??
                instance.Element(ns + "counters")?.Elements()
                    .FirstOrDefault(element => element
                    .Element(ns + "name")?.Value == "instance_uuid")?
                    .Element(ns + "value")?.Value;
        }
    }
}
