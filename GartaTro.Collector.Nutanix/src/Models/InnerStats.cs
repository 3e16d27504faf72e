/*
 * Carries one origin's UUID and name plus two differently named lists of JSON results, which the
 * Stats constructor merges into a single list.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class InnerStats
    {
        public List<JObject> StatsSpecificResponses { get; set; } = new List<JObject>();
        public List<JObject> Stats_Specific_Responses { get; set; } = new List<JObject>();
        public string OriginUuid { get; set; }
        public string OriginName { get; set; }
    }
}
