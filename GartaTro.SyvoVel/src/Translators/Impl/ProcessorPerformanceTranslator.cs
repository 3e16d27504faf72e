/*
 * Converts each JSON object of a processor performance query into a ProcessorPerformance, in array
 * order, copying the processor-time counter and the perf-time frequency and timestamp by exact
 * property name.
 */
using System.Collections.Generic;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.Translators;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Translators.Impl
{
    public class ProcessorPerformanceTranslator : IProcessorPerformanceTranslator
    {
        public List<ProcessorPerformance> Translate(JArray searchResult)
        {
            var processorPerformanceCollection = new List<ProcessorPerformance>();

            foreach (JObject processor in searchResult.Children<JObject>())
            {
                var processorPerformance = new ProcessorPerformance();

                // No name property is read, so records are told apart only by their position in
                // the list; unknown properties are skipped and missing ones keep their defaults.
                foreach (JProperty property in processor.Properties())
                {
                    switch (property.Name)
                    {
                        case "PercentProcessorTime":
                            processorPerformance.PercentProcessorTime = property.Value.Value<long>();
                            break;
                        case "Frequency_PerfTime":
                            processorPerformance.FrequencyPerfTime = property.Value.Value<long>();
                            break;
                        case "Timestamp_PerfTime":
                            processorPerformance.TimestampPerfTime = property.Value.Value<long>();
                            break;
                    }
                }

                processorPerformanceCollection.Add(processorPerformance);
            }

            return processorPerformanceCollection;
        }
    }
}
