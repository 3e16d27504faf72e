/*
 * Builds one performance sample from XML responses: CPU counters come from one element and
 * per-instance counters from any number of perf elements. Each instance is matched by uuid to the
 * same instance in the previous entry. The previous entry is kept so CPU percentage and instance
 * rates are computed against it when read. Entries must be built in time order, each receiving the
 * one before, and the first entry reports zero for every rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Newtonsoft.Json;

namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppPerformanceEntry
    {
        private ulong _epochTimestamp;
        private readonly NetAppPerformanceEntry _previousEntry;

        [JsonProperty("t")]
        public DateTime Timestamp
        {
            get
            {
                // The seconds come from the last perf element parsed. With no perf elements they
                // stay 0, which gives the 1970 start date.
                return new DateTime(1970, 1, 1).AddSeconds(_epochTimestamp);
            }
        }

        [JsonProperty("r")]
        public IEnumerable<NetAppPerformanceVolumeCounters> PerfData { get; private set; }

        [JsonIgnore]
        public ulong CpuBusyTime { get; private set; }

        [JsonIgnore]
        public ulong CpuElapsedTime { get; private set; }

        [JsonProperty("c")]
        public decimal Cpu
        {
            get
            {
                // A first sample or an unchanged elapsed counter reports 0, which also avoids
                // dividing by zero.
                if (_previousEntry == null || CpuElapsedTime == _previousEntry.CpuElapsedTime)
                {
                    return 0;
                }

                // Busy delta over elapsed delta as a percentage. For example, busy going from 300
                // to 450 while elapsed goes from 1,000 to 2,000 gives 100 × 150 / 1,000 = 15.00.
                return decimal.Round(Convert.ToDecimal(100d * (CpuBusyTime - _previousEntry.CpuBusyTime) / (CpuElapsedTime - _previousEntry.CpuElapsedTime)), 2);
            }
        }

        public NetAppPerformanceEntry(NetAppPerformanceEntry previousEntry, XElement cpuData, IEnumerable<XElement> listOfPerfData)
        {
            _previousEntry = previousEntry;

            ParseCpuData(cpuData);

            foreach (var perfData in listOfPerfData)
            {
                // Several perf elements feed one list, so the results of paged volume queries end
                // up in a single PerfData.
                ParsePerfData(perfData);
            }
        }

        private void ParseCpuData(XElement cpuData)
        {
            if (cpuData == null)
            {
                return;
            }

            var ns = cpuData.GetDefaultNamespace();
            if (ns == null)
            {
                return;
            }

            var counters = cpuData.Element(ns + "instances")
                                  ?.Element(ns + "instance-data")
                                  ?.Element(ns + "counters");
            if (counters == null)
            {
                return;
            }

            foreach (var element in counters.Elements())
            {
                // Both naming variants of each counter are accepted, and if both appear the later
                // element wins.
                switch (element.Element(ns + "name")?.Value)
                {
                    case "avg_processor_busy":
                    case "processor_busy":
                        // A missing value element is read as 0, and a non-numeric value makes
                        // ulong.Parse throw.
                        CpuBusyTime = ulong.Parse(element.Element(ns + "value")?.Value ?? "0");
                        break;

                    case "cpu_elapsed_time":
                    case "processor_elapsed_time":
                        CpuElapsedTime = ulong.Parse(element.Element(ns + "value")?.Value ?? "0");
                        break;
                }
            }
        }

        private void ParsePerfData(XElement perfData)
        {
            var listOfResults = new List<NetAppPerformanceVolumeCounters>();

            var ns = perfData.GetDefaultNamespace();
            if (ns != null)
            {
                // Each perf element overwrites the timestamp, and its instances use that value for
                // elapsed time because AddRange enumerates immediately.
                _epochTimestamp = ulong.Parse(perfData.Element(ns + "timestamp")?.Value ?? "0");
                var instances = perfData.Element(ns + "instances");
                if (instances != null)
                {
                    // Pairs each instance with its uuid and the previous entry's record of the
                    // same Id. The elapsed time is now minus the previous timestamp, for example
                    // 1,060 − 1,000 = 60. Without a previous entry, the lifted subtraction is null
                    // and ?? falls back to the full timestamp, but those counters report 0 anyway.
                    listOfResults.AddRange(
                        instances.Elements()
                            .Select(instance => (instance, uuid: GetInstanceUuid(instance)))
                            .Select(current => (current, previousPerfRecord: _previousEntry?.PerfData?.FirstOrDefault(r => r.Id == current.uuid)))
                            .Select(r => (current: r, elapsed: this._epochTimestamp - this._previousEntry?._epochTimestamp ?? this._epochTimestamp))
                            .Select(r => new NetAppPerformanceVolumeCounters(r.current.current.uuid, r.current.previousPerfRecord, r.current.current.instance, r.elapsed))
                    );
                }
            }

            // The first perf element assigns the list, and later ones append through the cast,
            // which works because PerfData is only ever set here as a List.
            if (PerfData == null)
            {
                PerfData = listOfResults;
                return;
            }

            ((List<NetAppPerformanceVolumeCounters>)PerfData).AddRange(listOfResults);
        }

        private string GetInstanceUuid(XElement instance)
        {
            var ns = instance.GetDefaultNamespace();

            // The uuid comes from a uuid child element, or else from the value of the
            // instance_uuid counter. It is null if neither is present.
            var result = instance.Element(ns + "uuid")?.Value;
            if (result == null)
            {
                result = instance.Element(ns + "counters")
                                ?.Elements()
                                .FirstOrDefault(element => element.Element(ns + "name")?.Value == "instance_uuid")
                                ?.Element(ns + "value")?.Value;
            }

            return result;
        }
    }
}
