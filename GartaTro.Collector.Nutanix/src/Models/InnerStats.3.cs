/*
 * Holds an origin's uuid and name with two lists of response objects, both starting empty;
 * ListExtensions.ConvertStats turns each instance into a Stats.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class InnerStats
    {
        public string OriginUuid { get; set; }
        public string OriginName { get; set; }
        public List<JObject> StatsSpecificResponses { get; set; } = new List<JObject>();
        public List<JObject> Stats_Specific_Responses { get; set; } = new List<JObject>();
    }
}
