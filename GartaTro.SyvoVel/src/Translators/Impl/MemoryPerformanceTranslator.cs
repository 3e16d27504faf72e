/*
 * Reads memory counters from JSON query rows. Translate folds every row into a single
 * MemoryPerformance, and TranslateFreePhysicalMemoryKb extracts one free-memory figure in
 * kilobytes.
 */
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.Translators;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Translators.Impl
{
    public class MemoryPerformanceTranslator : IMemoryPerformanceTranslator
    {
        public MemoryPerformance Translate(JArray queryResult)
        {
            var memoryPerformance = new MemoryPerformance();

            // All rows write into the same object, so with several rows each field holds the value
            // from the last row that has it; an empty array returns an object with default values.
            foreach (JObject memory in queryResult.Children<JObject>())
            {
                foreach (JProperty property in memory.Properties())
                {
                    switch (property.Name)
                    {
                        case "PagesInputPersec":
                            memoryPerformance.PagesInputPerSec = property.Value.Value<long>();
                            break;
                        case "Frequency_PerfTime":
                            memoryPerformance.FrequencyPerfTime = property.Value.Value<long>();
                            break;
                        case "Timestamp_PerfTime":
                            memoryPerformance.TimestampPerfTime = property.Value.Value<long>();
                            break;
                    }
                }
            }

            return memoryPerformance;
        }

        public long TranslateFreePhysicalMemoryKb(JArray queryResult)
        {
            // Stays zero when no row has a FreePhysicalMemory property, so a missing value and a
            // reported zero look the same to the caller.
            long freePhysicalMemoryKb = default(long);

            foreach (JObject freePhysicalMemory in queryResult.Children<JObject>())
            {
                foreach (JProperty property in freePhysicalMemory.Properties())
                {
                    // If several rows carry this property, the last one read wins.
                    if (property.Name == "FreePhysicalMemory")
                    {
                        freePhysicalMemoryKb = property.Value.Value<long>();
                    }
                }
            }

            return freePhysicalMemoryKb;
        }
    }
}
