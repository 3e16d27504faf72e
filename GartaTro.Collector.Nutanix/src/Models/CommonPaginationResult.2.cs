/*
 * Holds one paged reply as error info, metadata and entity objects; Entities starts as an empty
 * list.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class CommonPaginationResult
    {
        public JObject ErrorInfo { get; set; }
        public JObject Metadata { get; set; }
        public List<JObject> Entities { get; set; } = new List<JObject>();
    }
}
