/*
 * Groups one origin's JSON results under its UUID and name, built either empty or from an
 * InnerStats whose two result lists are merged.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    public class Stats
    {
        public Stats() { }

        public Stats(InnerStats innerStats)
        {
            OriginUuid = innerStats.OriginUuid;
            OriginName = innerStats.OriginName;
            // Union keeps first-seen order and drops repeated entries; a null innerStats or a null
            // list throws.
            StatsResult.AddRange(innerStats.StatsSpecificResponses.Union(innerStats.Stats_Specific_Responses));
        }

        public List<JObject> StatsResult { get; set; } = new List<JObject>();
        public string OriginUuid { get; set; }
        public string OriginName { get; set; }
    }
}
