/*
 * Holds one page of a paged reply: two JSON item lists, an integer total and a hasMore flag. Both
 * lists start empty rather than null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class PaginationResponse
    {
        public List<JObject> Data { get; set; } = new List<JObject>();
        
        public List<JObject> JobMonitoringInfoList { get; set; } = new List<JObject>();
        
        public int Total { get; set; }
        
        public bool hasMore { get; set; }
    }
}
