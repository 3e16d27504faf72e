/*
 * V4 paginated reply with metadata and a Data list that starts empty.
 */
namespace GartaTro.Collector.Nutanix.Models;

using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class CommonPaginationResultV4
{
    public JObject? Metadata { get; set; }
    public List<JObject> Data { get; set; } = new();
}
