/*
 * Converts each JSON object in a network interface query result into a
 * NetworkInterfacePerformance, keeping array order and mapping properties by exact name. Other
 * properties are ignored, and missing ones keep their default values.
 */
using System.Collections.Generic;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.Translators;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Translators.Impl
{
    public class NetworkInterfacePerformanceTranslator : INetworkInterfacePerformanceTranslator
    {
        public List<NetworkInterfacePerformance> Translate(JArray queryResult)
        {
            // An empty array yields an empty list, not null.
            var networkInterfacePerformanceCollection = new List<NetworkInterfacePerformance>();

            foreach (JObject result in queryResult.Children<JObject>())
            {
                var networkInterfacePerformance = new NetworkInterfacePerformance();

                foreach (JProperty property in result.Properties())
                {
                    switch (property.Name)
                    {
                        // Name holds the interface instance name and is the only string field; the
                        // rest are read as long.
                        case "Name":
                            networkInterfacePerformance.Name = property.Value.Value<string>();
                            break;
                        case "BytesReceivedPersec":
                            networkInterfacePerformance.BytesReceivedPerSec = property.Value.Value<long>();
                            break;
                        case "BytesSentPersec":
                            networkInterfacePerformance.BytesSentPerSec = property.Value.Value<long>();
                            break;
                        // The frequency and timestamp are kept raw next to the byte counters of
                        // the same row.
                        case "Frequency_PerfTime":
                            networkInterfacePerformance.FrequencyPerfTime = property.Value.Value<long>();
                            break;
                        case "Timestamp_PerfTime":
                            networkInterfacePerformance.TimestampPerfTime = property.Value.Value<long>();
                            break;
                    }
                }

                networkInterfacePerformanceCollection.Add(networkInterfacePerformance);
            }

            return networkInterfacePerformanceCollection;
        }
    }
}
