/*
 * Turns the JSON rows of a disk performance query into DiskPerformance objects, one per object in
 * the array and in the same order. Each row's properties are matched by exact name to counter
 * fields, so unrecognised properties are ignored and counters absent from a row keep their default
 * values.
 */
using System.Collections.Generic;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.Translators;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Translators.Impl
{
    public class DiskPerformanceTranslator : IDiskPerformanceTranslator
    {
        public List<DiskPerformance> Translate(JArray queryResult)
        {
            // A null result gives null instead of an empty list, so callers have to tell "no query
            // result" apart from "no disks".
            if (queryResult == null)
            {
                return null;
            }

            var diskPerformanceCollection = new List<DiskPerformance>();

            // Children<JObject> yields only object elements, so any other kind of value in the
            // array is skipped and produces no record.
            foreach (JObject result in queryResult.Children<JObject>())
            {
                var diskPerformance = new DiskPerformance();

                foreach (JProperty property in result.Properties())
                {
                    switch (property.Name)
                    {
                        case "AvgDisksecPerRead":
                            diskPerformance.AverageDiskSecondsPerRead = property.Value.Value<long>();
                            break;
                        case "AvgDisksecPerWrite":
                            diskPerformance.AverageDiskSecondsPerWrite = property.Value.Value<long>();
                            break;
                        case "AvgDiskQueueLength":
                            diskPerformance.AverageDiskQueueLength = property.Value.Value<long>();
                            break;
                        case "DiskReadBytesPersec":
                            diskPerformance.DiskReadBytesPerSecond = property.Value.Value<long>();
                            break;
                        case "DiskReadsPersec":
                            diskPerformance.DiskReadsPerSecond = property.Value.Value<long>();
                            break;
                        case "DiskWriteBytesPersec":
                            diskPerformance.DiskWriteBytesPerSecond = property.Value.Value<long>();
                            break;
                        case "DiskWritesPersec":
                            diskPerformance.DiskWritesPerSecond = property.Value.Value<long>();
                            break;
                        // Name is the only string field; every other matched property is read as a
                        // long.
                        case "Name":
                            diskPerformance.Name = property.Value.Value<string>();
                            break;
                        // The perf-time frequency and timestamp are copied raw, so each record
                        // keeps the timing values that were taken together with its own counters.
                        case "Frequency_PerfTime":
                            diskPerformance.FrequencyPerformanceTime = property.Value.Value<long>();
                            break;
                        case "Timestamp_PerfTime":
                            diskPerformance.TimestampPerformanceTime = property.Value.Value<long>();
                            break;
                    }
                }

                diskPerformanceCollection.Add(diskPerformance);
            }

            return diskPerformanceCollection;
        }
    }
}
