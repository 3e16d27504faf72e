/*
 * Shape of a paginated reply; Entities starts as an empty list, so it stays empty rather than null
 * when the JSON lacks it.
 */
namespace GartaTro.Collector.Nutanix.Models;

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;

[ExcludeFromCodeCoverage]
public class CommonPaginationResult
{
    public JObject? ErrorInfo { get; set; }
    public JObject? Metadata { get; set; }
    public List<JObject> Entities { get; set; } = new();
}
